/*
 * Downloads a list of split zip archives from the server and unpacks each into persistent storage,
 * showing an eight-heart gauge and a part counter while it works. One persistent instance collects
 * its child objects by name. LoadProcess then waits for App.isInit, reads each archive's part
 * count from slice.txt through LoadSlice, and asks ServerManager to fetch the parts. nowloadFile,
 * splitMAX, splitcounter and alreadyLoading are shared by these steps and reset for every archive.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using VelriNex;

public class LoadingScene : MonoBehaviour {

	/// <summary>
	/// Set by the first instance; any later copy destroys itself in Start.
	/// </summary>
	public static LoadingScene instance = null;
	SpriteRenderer sr = null;
	Rect rect;

	/// <summary>
	/// Child objects from four nesting levels, keyed by name; names must be unique across all of
	/// them, since Dictionary.Add throws on a duplicate key.
	/// </summary>
	Dictionary<string, GameObject> obj = new Dictionary<string, GameObject>();

	SpriteRenderer progressBar;

	Text showDownloadZIPText = null, annotationText = null;
	string[] animationFile;
	string nowloadFile = string.Empty;
	string[] screenshot;
	string[,] sharemes;

	int[,] splitcnt;
	int splitcounter = 0, alreadyLoading = 0, splitMAX = 0;

	// Use this for initialization
	void Start () {

		if (instance != null) { Destroy(this.gameObject); return; }
		instance = this;
		DontDestroyOnLoad(this.gameObject);


		// The lookups below need children named Canvas, LoadingWindow and ProgressBar at these
		// levels, plus load_gageheart1 to load_gageheart8 somewhere among them for DispGage.
		foreach (Transform child1 in this.transform)
			obj.Add(child1.gameObject.name, child1.gameObject);
	


		foreach (Transform child2 in obj["Canvas"].transform)
			obj.Add(child2.gameObject.name, child2.gameObject);


		
		foreach (Transform child3 in obj["LoadingWindow"].transform)
			obj.Add(child3.gameObject.name, child3.gameObject);

		foreach (Transform child4 in obj["ProgressBar"].transform)
			obj.Add(child4.gameObject.name, child4.gameObject);

		
		showDownloadZIPText = obj["ShowDownloadZIP"].GetComponent<Text>();
		annotationText = obj["Annotation"].GetComponent<Text>();
		annotationText.text = App.Rep(App.GetLang("download_annotation"));

		StartCoroutine(LoadProcess(new string[] { "eventcg_0" }));

	}

	IEnumerator LoadSlice() {

		//ダウンロードの時にはSliceの情報が最重要
		using (WWW www = new WWW(Server.APP_ROOT + "/zip/" + nowloadFile + "/slice.txt")) {

			yield return www;

			if (www.error != null) {

				Debug.Log(www.error + " " + Server.APP_ROOT + "/zip/" + nowloadFile + "/slice.txt");

			} else {

				// An unparsable body sets splitMAX to 0, so no parts are requested; on an HTTP
				// error both counters keep the 0 that LoadProcess set.
				int.TryParse(www.text, out splitMAX);
				splitcounter = splitMAX;

			}
		}
	}

	//now loading のゲージ表示
	void DispGage() {

		// The cast applies to progress times 700 before the integer division: progress 0.5 gives
		// 350 / 100 + 1 = 4 hearts, 0 gives 1 and 1.0 gives 8.
		int heartCnt = (int)(ServerManager.instance.progress * 700f) / 100 + 1;

		for (int i = 1; i <= 8; i++) {

			if (i > heartCnt)
				obj["load_gageheart" + i].SetActive(false);
			else
				obj["load_gageheart" + i].SetActive(true);
		}
	}

	public IEnumerator LoadProcess(string[] zipname) {

		//アプリが初期化されるまで待機
		while (!App.isInit) yield return null;

		//ファイル個数分繰り返す。アニメーション数と一致する。
		for (int i = 0; i < zipname.Length; i++) {

			// These are reset before LoadSlice, so a failed slice.txt request leaves this archive
			// with zero parts.
			splitcounter = 0;
			splitMAX = 0;
			alreadyLoading = 0;

			nowloadFile = zipname[i];

			#region 分割数を読むためだけに行われる

			//設定．ロード開始
			yield return StartCoroutine(LoadSlice());

			DispGage();


			#endregion


			//通信中は待機
			while (ServerManager.instance.status == (int)ProcStatus.Download) {

				yield return null;

			}


			#region カラになるまで回す．データを取ってきてあるファイルを保存し続ける．
			for (int loop = 0; loop < splitMAX; loop++) {

				bool isDownload = false;

				// The current splitcounter is passed as the part number, so parts are requested
				// from splitMAX down to 1; the counter drops only when ServerManager accepts the
				// request.
				if (splitcounter > 0) {
					isDownload = ServerManager.instance.Download(Server.APP_ROOT + "/zip/" + nowloadFile + "/" + nowloadFile, nowloadFile, "zip", 10f, splitcounter);


					if (isDownload) splitcounter--;
				}


				//Gageの表示を行う
				DispGage();

				yield return null;



				// alreadyLoading counts only parts accepted while the status stayed Stop; later progress
				// text is measured from it.
				if (ServerManager.instance.status == (int)ProcStatus.Stop && isDownload) alreadyLoading++; else break;

			}
			#endregion


			//通信中は待機
			while (ServerManager.instance.status == (int)ProcStatus.Download) {

				yield return null;

			}


			#region checks Error after Update, and unzip
			// download_complete skips downloading the rest and unzipping this archive.
			if (ServerManager.instance.status != (int)ProcStatus.download_complete) {



				// Requests each remaining part, retrying the same number on a later frame whenever
				// Download returns false.
				while (splitcounter > 0) {

					bool isDownloaded = false;

					// Download zip file
					isDownloaded = ServerManager.instance.Download(Server.APP_ROOT + "/zip/" + nowloadFile + "/" + nowloadFile, nowloadFile, "zip", 10f, splitcounter);




					//Gageの表示を行う
					DispGage();

					yield return null;

					if (!isDownloaded)
						continue;

					splitcounter--;

					//0 needed to ignore error
					int bunbo = splitMAX - alreadyLoading;
					// With splitMAX 5 and two parts taken in the first loop (alreadyLoading 2,
					// splitcounter 3), the next accepted part makes splitcounter 2, so bunbo is 3,
					// bunsi is 1 and the text reads 1/3.
					int bunsi = splitMAX - splitcounter - alreadyLoading;


					if (bunbo == 0)
						bunbo = 1;
					if (bunsi == 0)
						bunsi = 1;


					showDownloadZIPText.text = "" + bunsi + "/" + bunbo;

					yield return null;

				}


				//終了しているかを確認
				while (ServerManager.instance.status == (int)ProcStatus.Download)
					yield return null;


				// Unzips only after the status leaves Download, so the last part is on disk first.
				Zipper.UnZip(Application.persistentDataPath + "/zip/" + nowloadFile + ".zip", splitMAX);


			}
			#endregion


		}

		// Cleared once every archive in zipname has been handled, even ones skipped on download_complete.
		App.isLoadingAnim = false;

	}

}
