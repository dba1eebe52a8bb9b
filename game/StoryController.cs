/*
 * Runs a line-based story script fetched from the server, turning each line into a command or a
 * text row in the story view. StoryInit starts Compile as a coroutine. Compile downloads
 * story{n}.txt, splits it into lines and flags every command tag a line contains. For each line it
 * runs Interpretation, adds a message row if text came out, then runs PostInterpretation for click
 * waits. Command handlers read pipe-separated key=value segments and create or update named UI
 * objects on the canvas, while message box look, font and the running coroutine live in fields
 * shared across lines.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using VelriNex;



public class StoryController : MonoBehaviour
{

	public static StoryController instance;

	/// <summary>
	/// One flag per entry of commandList for the current line, rewritten for every line in Compile;
	/// a tag anywhere in the line sets its flag.
	/// </summary>
	Dictionary<string, bool> command = new Dictionary<string, bool>();
	string[] commandList = { "[wait]", "[cm]", "[l]", "[p]", "[exit]", "[bg]", "[image]", "[imageclear]", "[input]", "[mesbox]", "[fukidasi]" , "[font]" };
	/// <summary>
	/// Pairs of search text and replacement used by Convert, so the length must stay even.
	/// </summary>
	string[] escapes = { "%newline%", "\n", "%comma%", ",", "%pipe%", "|" };
	public float displaySpeed = 0.1f;
	[System.NonSerialized]
	public string nextScene = "02.select";
	string stockMessage = string.Empty;

	public string serifImagePath = "story_a1";

	public GameObject storycontents;
	

	public GameObject canvas;

	public Font nowFontConfig;
	public int nowFontSize;

	private Color mesBoxColor = new Color(1f, 1f, 1f, 1f);


	public bool isSkip;

	TextAsset ta;
	Text tm;


	void Awake()
	{

		Singleton();
		// Clicks on the story view count only while App.isInputWait is set; this is how
		// CommandClickWait learns that an [l] line was acknowledged.
		storycontents.GetComponent<Button>().onClick.AddListener(() => { if (App.isInputWait) App.isMesBoxClick = true; });

	}

	public void StoryEnd()
	{
		// Returns at once when no Compile coroutine is stored, so a second call after the first
		// has cleared it does nothing.
		if (null == coroutine) return;

		App.isStoryModeAnim = false;

		CameraUtility.instance.BackTrans();


		//データを削除
		GameObject[] objects = GameObject.FindGameObjectsWithTag("StoryImage");
		// Only StoryImage objects are removed here; StoryFukidasi text objects stay in place.
		foreach (GameObject go in objects)
			Destroy(go);

		if (coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}

		//HOMEに戻ったことにしておく
		if (App.selectStoryID == 11)
		{
			// Story 11 chains into story 12: the id is advanced and a new Compile is started
			// between the two scene transitions.
			App.selectStoryID = 12;

			CameraUtility.instance.SceneTrans("HomeScene");

			instance.StoryInit(App.selectStoryID);

			CameraUtility.instance.SceneTrans("StoryModeScene");
		}
	}

	public string[] parses;

	//ストーリースタート
	public void StoryInit(int selectStoryID)
	{

		App.selectStoryID = selectStoryID;

		storycontents = GameObject.Find("StoryContents");

		// The clamp affects only which file is loaded: StoryInit(0) fetches story1.txt while
		// App.selectStoryID stays 0.
		int num = selectStoryID;

		if (num <= 0)
			num = 1;


		coroutine = StartCoroutine(Compile(num));

	}



	//ストーリーをCompileする
	private IEnumerator Compile(int stageNum)
	{
		
		// コマンド初期化
		foreach (string commandName in commandList)
		{
			// ContainsKey lets a repeated Compile reuse the dictionary left by an earlier run.
			if (command.ContainsKey(commandName)) command[commandName] = false; else command.Add(commandName, false);

		}

		stockMessage = string.Empty;
		stockMessageLen = 0;

		string src = string.Empty;

		using (WWW www = new WWW(Server.APP_ROOT + "/" + App.LANGUAGE_ROOT + "/storytext/story" + stageNum + ".txt"))
		{
			yield return www;


			if (www.error != null)
			{
				Debug.Log("Not Found Text : StoryController : story" + stageNum + ".txt");
				this.StoryEnd();
				yield break;
			}
			// Story mode is flagged active only after the text has arrived.
			App.isStoryModeAnim = true;


			src = www.text;

		}

		// Carriage returns are stripped so that CRLF files split the same way as plain newlines.
		parses = src.Replace("\r", string.Empty).Split("\n"[0]);

		for (int j = 0; j < parses.Length; j++)
		{


			foreach (string commandName in commandList)
			{
				if (parses[j].IndexOf(commandName) != -1) command[commandName] = true; else command[commandName] = false;

			}

			stockMessage = string.Empty;
			stockMessageLen = 0;

			// Both buffers are cleared before each line, so a message row is created only when
			// Interpretation reached its text branch for this line.
			yield return StartCoroutine(Interpretation(parses[j]));



			if (stockMessageLen > 0)
			{
				//new objを作成している(上に表示して行くパターン)
				GameObject rowObj = Util.CreateGameObject("Prefab/StoryRow", "StoryRow", storycontents.transform);



				foreach (Transform rowObject in rowObj.transform)
				{

					switch (rowObject.name)
					{

						case "talk1":

							rowObject.GetComponent<Image>().sprite =
							UnityEngine.Resources.Load<Sprite>("Image/talk/" + serifImagePath);

							rowObject.GetComponent<Image>().color = mesBoxColor;

							// When mesBoxMuki is 0 the bubble is mirrored horizontally; any other
							// value leaves it as is.
							rowObject.localScale = new Vector3(mesBoxMuki == 0 ? -1f : 1f, 1f, 1f);


							break;



						case "Text":

							Text text = rowObject.GetComponent<Text>();

							text.text = stockMessage;

							break;

					}
				}

				// Each new row becomes the first child of storycontents, ahead of earlier rows.
				rowObj.transform.SetAsFirstSibling();
			}


			// This runs after the row exists, so a text line ending in [l] is shown before the
			// click wait starts.
			yield return StartCoroutine(PostInterpretation(parses[j]));

		}

	}



	// パース
	IEnumerator Interpretation(string parse)
	{
		// Flags are tested in this fixed order and only the first one set runs. [l] and [p] are
		// not tested here, so a line like Hello[l] falls through to the text branch, where Convert
		// strips the tag.
		if (command["[wait]"])
		{



			yield return StartCoroutine(CommandWait(parse));


		}else if (command["[cm]"])
		{

		}
		else if (command["[exit]"])
		{
			instance.StoryEnd();
		}

		else if (command["[bg]"])
		{

			yield return StartCoroutine(CommandBackGroundChange(parse));

		}

		else if (command["[image]"])
		{

			yield return StartCoroutine(CommandImage(parse));

		}
		else if (command["[imageclear]"])
		{

			//データを削除
			GameObject[] objects = GameObject.FindGameObjectsWithTag("StoryImage");
			foreach (GameObject go in objects)
				Destroy(go);

		}


		else if (command["[input]"])
		{

			// The listener stores the entered name in App.username and the user data, then clears
			// both wait flags, which ends the loop below.
			App.isInputWait = true;

			GameObject rowObj = Util.CreateGameObject("Prefab/InputRow", "InputRow", storycontents.transform);
			rowObj.GetComponentInChildren<InputField>().onEndEdit.AddListener(s => { App.username = s; User.SetData("username", s); App.isInputWait = false; App.isMesBoxClick = false; });
			rowObj.transform.SetAsFirstSibling();

			while (App.isInputWait)
				yield return null;

		}
		else if (command["[mesbox]"])
		{


			yield return StartCoroutine(CommandMesBox(parse));

		}
		else if (command["[fukidasi]"])
		{

			yield return StartCoroutine(CommandFukidasi(parse));

		}
		else if (command["[font]"])
		{


			yield return StartCoroutine(CommandFontConfig(parse));

		}
		else
		{

			// Any line without a handled tag becomes text; a result of length 0 leaves
			// stockMessageLen at 0, so no row is added.
			stockMessage = Convert(parse);


			stockMessageLen = stockMessage.Length;

			yield break;
		}

		isSkip = false;

	}



	IEnumerator PostInterpretation(string parse)
	{



		// Only [l] has a post step; it blocks until the story view button sets App.isMesBoxClick.
		if (command["[l]"])
		{



			App.isInputWait = true;
			yield return StartCoroutine(CommandClickWait());
			yield return null;


		}
	}




	// [wait|秒数]待つ
	IEnumerator CommandWait(string src)
	{
		// [wait]|1.5 splits into two parts and waits 1.5 seconds; a missing part returns at once
		// and an unparsable one waits 0.
		var param = src.Split("|"[0]);
		if (param.Length < 2)
		{
			yield break;
		}
		float time = 0;
		float.TryParse(param[1], out time);


		yield return new WaitForSeconds(time);
	}

	IEnumerator CommandClickWait()
	{

		while (!App.isMesBoxClick)
			yield return null;

		App.isMesBoxClick = false;
		App.isInputWait = false;

	}




	// [bg|フォルダ/ファイル名]背景切り替え
	IEnumerator CommandBackGroundChange(string src)
	{

		var param = src.Split("|"[0]);
		if (param.Length < 2)
		{
			yield break;
		}

		param[1] = param[1].Replace("\r", string.Empty);


		// Needs a child named bg_stage with a SpriteRenderer; the sprite path is relative to Image
		// in Resources.
		SpriteRenderer sr = transform.FindChild("bg_stage").GetComponent<SpriteRenderer>();


		sr.sprite = UnityEngine.Resources.Load<Sprite>("Image/" + param[1]);


	}

	Vector3 StringToVector3(string str)
	{

		if (str == string.Empty)
			return Vector3.zero;


		// Missing or unparsable components stay 0, so "1,2" gives (1, 2, 0).
		string[] datas = str.Split(","[0]);

		float x = 0f, y = 0f, z = 0f;

		if (datas.Length >= 1)
			float.TryParse(datas[0], out x);
		if (datas.Length >= 2)
			float.TryParse(datas[1], out y);
		if (datas.Length >= 3)
			float.TryParse(datas[2], out z);

		return new Vector3(x, y, z);
	}

	Quaternion StringToQuaternion(string str)
	{

		if (str == string.Empty)
			return Quaternion.identity;


		string[] datas = str.Split(","[0]);

		// Components not given stay 0, w included; only an empty string yields
		// Quaternion.identity.
		float x = 0f, y = 0f, z = 0f, w = 0f;

		if (datas.Length >= 1)
			float.TryParse(datas[0], out x);
		if (datas.Length >= 2)
			float.TryParse(datas[1], out y);
		if (datas.Length >= 3)
			float.TryParse(datas[2], out z);
		if (datas.Length >= 4)
			float.TryParse(datas[3], out w);

		return new Quaternion(x, y, z, w);
	}

	Color StringToColor(string str)
	{

		if (str == string.Empty)
			return Color.white;


		string[] datas = str.Split(","[0]);

		// Channels not given stay 0, so "1,0,0" is red with alpha 0; only an empty string yields
		// white.
		float x = 0f, y = 0f, z = 0f, w = 0f;

		if (datas.Length >= 1)
			float.TryParse(datas[0], out x);
		if (datas.Length >= 2)
			float.TryParse(datas[1], out y);
		if (datas.Length >= 3)
			float.TryParse(datas[2], out z);
		if (datas.Length >= 4)
			float.TryParse(datas[3], out w);

		return new Color(x, y, z, w);
	}

	//メッセージボックスの大きさなどを変更しよう
	IEnumerator CommandMesBox(string src)
	{
		// The segment holding [mesbox] itself falls to the else branch and is skipped. Any other
		// unknown segment stops parsing, and the keys read before it stay applied because they
		// write straight to the fields.
		string[] datas = src.Split("|"[0]);

		//テキストから読み込むので文法の取り締りをするためforを使用する
		foreach (string data in datas)
		{
			if (data == string.Empty)
				continue;

			if (data.Length <= 1)
				continue;



			if (data.IndexOf("muki=") >= 0)	//MesBoxの向き
			{

				mesBoxMuki = int.Parse(data.Replace("muki=", string.Empty));
			}
			else if (data.IndexOf("color=") >= 0)	//MesBoxの色
			{

				mesBoxColor = StringToColor(data.Replace("color=", string.Empty));

			}
			else if (data.IndexOf("storage=") >= 0)	//MesBoxの画像
			{

				serifImagePath = data.Replace("storage=", string.Empty);

			}
			else
			{

				//文法のミス
				if (data.IndexOf("[mesbox]") >= 0)
					continue;

				Debug.Log("文法エラー [mesbox]:" + data + "/len:" + data.Length);
				yield break;

			}
		}

	}

	IEnumerator CommandFontConfig(string src)
	{
		string[] datas = src.Split("|"[0]);

		//テキストから読み込むので文法の取り締りをするためforを使用する
		foreach (string data in datas)
		{
			if (data == string.Empty)
				continue;

			if (data.Length <= 1)
				continue;



			if (data.IndexOf("font=") >= 0)	//表示するフォント
			{


				nowFontConfig = UnityEngine.Resources.Load<Font>(data.Replace("font=", string.Empty));
				

			}
			else if (data.IndexOf("fontsize=") >= 0)	//フォントサイズ
			{

				// A failed parse, or a size of 0 or less, falls back to 16.
				int.TryParse(data.Replace("fontsize=", string.Empty), out nowFontSize);

				if (nowFontSize <= 0)
					nowFontSize = 16;

		

			}
			else
			{

				//文法のミス
				if (data.IndexOf("[font]") >= 0)
					continue;

				Debug.Log("文法エラー [font]:" + data + "/len:" + data.Length);
				yield break;

			}
		}

	}

	IEnumerator CommandFukidasi(string src)
	{
		// Keys are tried in the order name, pos, rot, scale, color, text, and the first one found
		// anywhere in a segment decides how that segment is read.
		string[] datas = src.Split("|"[0]);


		string name = "fukidasi";
		Vector3 pos = Vector3.zero;
		Quaternion rot = Quaternion.identity;
		Vector3 scale = new Vector3(1f, 1f, 1f);
		Color col = Color.white;

		string text = string.Empty;
		string fontpath = string.Empty;
		

		//テキストから読み込むので文法の取り締りをするためforを使用する
		foreach (string data in datas)
		{
			if (data == string.Empty)
				continue;

			if (data.Length <= 1)
				continue;



			if (data.IndexOf("name=") >= 0)	//CGの名前
			{

				name = data.Replace("name=", string.Empty);

			}
			else if (data.IndexOf("pos=") >= 0)	//CGの位置
			{

				pos = StringToVector3(data.Replace("pos=", string.Empty));

			}
			else if (data.IndexOf("rot=") >= 0)	//CGの回転
			{

				rot = StringToQuaternion(data.Replace("rot=", string.Empty));


			}
			else if (data.IndexOf("scale=") >= 0)	//CGの倍率
			{

				scale = StringToVector3(data.Replace("scale=", string.Empty));

			}
			else if (data.IndexOf("color=") >= 0)	//CGの色
			{

				col = StringToColor(data.Replace("color=", string.Empty));

			}
			else if (data.IndexOf("text=") >= 0)	//CGの表示する文章
			{

				text = App.Rep(data.Replace("text=", string.Empty));

			}
			else
			{

				//文法のミス
				if (data.IndexOf("[fukidasi]") >= 0)
					continue;

				// An unknown segment logs and ends the command before any object is created or
				// changed.
				Debug.Log("文法エラー [fukidasi]:" + data + "/len:" + data.Length);
				yield break;

			}
		}




		//同名があるかを走査
		GameObject targetObj = null;

		{
			// An existing StoryFukidasi object with the same name is updated instead of a second
			// one being created.
			GameObject[] objects = GameObject.FindGameObjectsWithTag("StoryFukidasi");
			foreach (GameObject go in objects)
				if (go.name == name)
				{
					targetObj = go;
					break;
				}

		}


		if (targetObj == null)
		{

			//オブジェクトの生成
			targetObj = new GameObject();
			// The new object takes every value parsed above; its position is the pos offset plus
			// this object's position, moved -6 on z.
			Text uitext = targetObj.AddComponent<Text>();

			//値を代入
			targetObj.transform.position = pos + this.transform.position + new Vector3(0f, 0f, -6f);
			targetObj.transform.rotation = rot;
			uitext.text = text;
			uitext.color = col;
			uitext.font = nowFontConfig;
			uitext.fontSize = nowFontSize;


			targetObj.name = name;
			targetObj.tag = "StoryFukidasi";

			//キャンパスに持っていく
			targetObj.transform.SetParent(canvas.transform);


			RectTransform rect = targetObj.GetComponent<RectTransform>();
			// The scale vector becomes the RectTransform size: x and y set width and height, and z
			// is dropped.
			rect.sizeDelta = scale;




		}
		else
		{
			//すでに書いた場合の続きの処理

			Text uitext = targetObj.GetComponent<Text>();

			//指定された値だけを代入する
			//----------------------
			if (src.IndexOf("pos=") >= 0)
				targetObj.transform.position = pos + this.transform.position + new Vector3(0f, 0f, -6f);
			if (src.IndexOf("rot=") >= 0)
				targetObj.transform.rotation = rot;

			if (src.IndexOf("text=") >= 0)
				uitext.text = text;
			if (src.IndexOf("color=") >= 0)
				uitext.color = col;

			// Font and size are always reapplied from the current [font] settings, while the other
			// values change only when their key appears in the line.
			uitext.font = nowFontConfig;
			uitext.fontSize = nowFontSize;


			RectTransform rect = targetObj.GetComponent<RectTransform>();

			if (src.IndexOf("scale=") >= 0)
				rect.sizeDelta = scale;



		}




		targetObj.transform.SetAsLastSibling(); //一番前面に表示させる

	}



	IEnumerator CommandImage(string src)
	{
		string[] datas = src.Split("|"[0]);


		string filepath = string.Empty;
		string name = "image";
		Vector3 pos = Vector3.zero;
		Quaternion rot = Quaternion.identity;
		Vector3 scale = new Vector3(1f, 1f, 1f);
		Color col = Color.white;

		//テキストから読み込むので文法の取り締りをするためforを使用する
		foreach (string data in datas)
		{
			if (data == string.Empty)
				continue;

			if (data.Length <= 1)
				continue;



			if (data.IndexOf("name=") >= 0)	//CGの名前
			{

				name = data.Replace("name=", string.Empty);

			}
			else if (data.IndexOf("storage=") >= 0)	//CGの画像ファイル名
			{

				filepath = data.Replace("storage=", string.Empty);

			}
			else if (data.IndexOf("pos=") >= 0)	//CGの位置
			{

				pos = StringToVector3(data.Replace("pos=", string.Empty));

			}
			else if (data.IndexOf("rot=") >= 0)	//CGの回転
			{

				rot = StringToQuaternion(data.Replace("rot=", string.Empty));


			}
			else if (data.IndexOf("scale=") >= 0)	//CGの倍率
			{

				scale = StringToVector3(data.Replace("scale=", string.Empty));

			}
			else if (data.IndexOf("color=") >= 0)	//CGの色
			{

				col = StringToColor(data.Replace("color=", string.Empty));

			}
			else
			{

				//文法のミス
				if (data.IndexOf("[image]") >= 0)
					continue;

				Debug.Log("文法エラー [image]:" + data + "/len:" + data.Length);
				yield break;

			}
		}




		//同名があるかを走査
		GameObject targetObj = null;

		{
			// Names are matched among StoryImage objects, so a later [image] with the same name
			// updates that image; [imageclear] and StoryEnd remove them all.
			GameObject[] objects = GameObject.FindGameObjectsWithTag("StoryImage");
			foreach (GameObject go in objects)
				if (go.name == name)
				{
					targetObj = go;
					break;
				}

		}


		if (targetObj == null)
		{

			//オブジェクトの生成
			targetObj = new GameObject();
			Image srChara = targetObj.AddComponent<Image>();

			//値を代入
			targetObj.transform.position = pos + this.transform.position + new Vector3(0f, 0f, -6f);
			targetObj.transform.rotation = rot;
			targetObj.transform.localScale = scale;

			filepath = filepath.Replace("\r", string.Empty);

			Debug.Log("Image/" + filepath);
			srChara.sprite = UnityEngine.Resources.Load<Sprite>("Image/" + filepath);
			srChara.color = col;

			targetObj.name = name;
			targetObj.tag = "StoryImage";

			//キャンパスに持っていく
			targetObj.transform.SetParent(canvas.transform);
			

			RectTransform rect = targetObj.GetComponent<RectTransform>();
			// The RectTransform takes the sprite's bounds size, while the scale key goes to
			// localScale.
			rect.sizeDelta = srChara.sprite.bounds.size;




		}
		else
		{
			//すでに書いた場合の続きの処理

			Image srChara = targetObj.GetComponent<Image>();

			//指定された値だけを代入する
			//----------------------
			if (src.IndexOf("pos=") >= 0)
				targetObj.transform.position = pos + this.transform.position + new Vector3(0f, 0f, -6f);
			if (src.IndexOf("rot=") >= 0)
				targetObj.transform.rotation = rot;
			if (src.IndexOf("scale=") >= 0)
				targetObj.transform.localScale = scale;
			if (src.IndexOf("storage=") >= 0)
			{
				filepath = filepath.Replace("\r", string.Empty);

				// An empty storage value keeps the current sprite and size.
				if (filepath.Length >= 1)
				{
					srChara.sprite = UnityEngine.Resources.Load<Sprite>("Image/" + filepath);

					RectTransform rect0 = targetObj.GetComponent<RectTransform>();
					rect0.sizeDelta = srChara.sprite.bounds.size;
				}
			
			}
			if (src.IndexOf("color=") >= 0)
				srChara.color = col;


		}


		targetObj.transform.SetAsLastSibling(); //画像は一番前面に表示させる

	}


	/// <summary>
	/// Registers this component as instance, the reference that StoryEnd and the [exit] command
	/// call through.
	/// </summary>
	void Singleton()
	{
		if (instance == this)
		{
			Destroy(this.gameObject);
			return;
		}

		instance = this;

		//ストーリークラスは削除される
	}



	// コマンド群を文字列から実行する用に変換する
	string Convert(string src)
	{
		foreach (string command in commandList)
		{
			src = src.Replace(command, string.Empty);
		}

		// An odd-length escapes list logs an error and returns the text with only the tags
		// removed.
		if (escapes.Length % 2 == 1)
		{
			Debug.LogError("escapesの設定がおかしい");
			return src;
		}

		// Pairs are applied in order: Hi%comma% there becomes Hi, there and %newline% becomes a
		// line break, before App.Rep runs.
		for (int i = 0; i < escapes.Length; i += 2)
		{
			src = src.Replace(escapes[i], escapes[i + 1]);
		}

		src = App.Rep(src);
		return src;
	}




	#region 追加システム

	/// <summary>
	/// Handle of the running Compile; StoryEnd treats null as nothing to stop.
	/// </summary>
	Coroutine coroutine;
	/// <summary>
	/// Length of the text produced for the current line; Compile adds a row only when it is above
	/// 0.
	/// </summary>
	int stockMessageLen = 0;

	/// <summary>
	/// Bubble facing set by [mesbox] muki=; a value of 0 mirrors the bubble.
	/// </summary>
	int mesBoxMuki = 0;

	#endregion

	#region 翻訳システム

	private static Dictionary<string, int> be;
	#endregion

}
