/*
 * Boots the game and then runs its per-frame loop. Start shows the loading scene and starts Init.
 * Init waits for LoadCSV, which fetches each data table and each stage text file from the server,
 * caches successful downloads under persistentDataPath, falls back to bundled Resources on error,
 * and passes the text to a parser that fills the static VelriNex.App arrays. Init then either
 * seeds a fresh game through InitAppData or restores saved state, enables the child objects and
 * switches to the home scene. After that, Update advances clocks, spawns text buttons, sells
 * product, schedules enemy visits, applies their damage and autosaves.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;
/// <summary>
/// ゲームルート
/// </summary>
public class GameRoot : MonoBehaviour {

	/// <summary>
	/// Stays false until Init reaches its end, and Update returns early while it is false.
	/// </summary>
	bool isGameRoot = false;
	//csvスクリプト
	delegate void CSVLoader (string text);
	//サーバーサイドのタイミング
	float timerAutoSave;
	/// <summary>
	/// Collects seconds in UpdateEnemyEntry, and each whole second adds one to
	/// App.enemyAppearCheckCnt.
	/// </summary>
	float timerEnemy;
	/// <summary>
	/// Counts the SerifButton objects this component has created, and UpdateSerif spawns the gap
	/// between it and App.showingSerifNum.
	/// </summary>
	int showingSerifNum;
	/// <summary>
	/// Holds a copy of App.omoide taken near the end of Init.
	/// </summary>
	int[] omoide;
	/// <summary>
	/// Maps each table name to its parser, so LoadCSV can dispatch downloaded text by file name.
	/// </summary>
	Dictionary<string, CSVLoader> load;
	/// <summary>
	/// Reloaded for the current stage in Init and again in Update whenever the stage changes.
	/// </summary>
	Sprite meiwaku_icon;
	float tapClockWaitTimer;
	/// <summary>
	/// These public fields copy App story-page values every frame so they show in the Unity
	/// inspector.
	/// </summary>
	public int debugStoryPage;
	public int debugStoryPageMax;
	public int debugHighStoryPage;
	/// <summary>
	/// Holds the last stage Update has seen, and a mismatch with App.stage triggers the
	/// stage-change handling.
	/// </summary>
	int stage = 1;
	float tapClockWaitTime = 0.2f;
	//main初期化
	IEnumerator LoadCSV() {

		//フォルダが存在しなかったら作成(localのcsv置き場)
		if(!Directory.Exists (Application.persistentDataPath + "/" + VelriNex.App.LANGUAGE_ROOT)){
			// The folder must exist before File.WriteAllText caches a downloaded table, or the
			// write throws.
			Directory.CreateDirectory(Application.persistentDataPath + "/" + VelriNex.App.LANGUAGE_ROOT);
		}

		//csvTEXT記録用
		string text = string.Empty;
		//配置したいtableリスト
		string[] table = new string[] { "tableItem","tableProd","tableGoal","tableEnemy","tableSimplePopup","tableLevelDesign","tableSubStory" };
		// The table array also sets the download order, and every name in it needs an entry here
		// or load[file] throws KeyNotFoundException.
		load = new Dictionary<string, CSVLoader>();
		load.Add(table[0],LoadItemCSV);
		load.Add(table[1],LoadProdCSV);
		load.Add(table[2],LoadGoalCSV);
		load.Add(table[3],LoadEnemyCSV);
		load.Add(table[4],LoadSimplePopupCSV);
		load.Add(table[5],LoadLevelDesignCSV);
		load.Add(table[6],LoadSubStoryCSV);

		//csv毎に行う
		foreach (string file in table) {

			//csv読み込み
			using(WWW www = new WWW(VelriNex.Server.APP_ROOT + "/" + VelriNex.App.LANGUAGE_ROOT + "/" + file + ".txt") ){
		
				//file読み込みまでwait
				yield return www;

				////サーバーからの取得を失敗したら、resources内csvから受取(アプリケーションでは制御できない)
				if(www.error != null){
					Debug.Log("サーバから" + file + "読み込み失敗");
					// On a network error the bundled TextAsset at the same relative path is used,
					// and a near-empty result is only logged before parsing continues.
					text = Resources.Load<TextAsset>(VelriNex.App.LANGUAGE_ROOT+"/"+file ).text;	
					if(text.Length <= 1){
						Debug.Log("ローカルから" + file + "読み込み失敗");
					}
					Debug.Log(text);
				}
				////取得成功だったら、取得したテキスト保存
				else{
					// A successful download is cached under persistentDataPath with the same
					// relative name, and the text goes to the parser.
					File.WriteAllText(Application.persistentDataPath + "/" + VelriNex.App.LANGUAGE_ROOT + "/" + file + ".txt",www.text);	
					text = www.text;
				}

				//loadのcallBack
				load[file](text);
			}
		}


		//serif
		string[] serifTable = new string [] { 
			"serif/stage1",
			"serif/stage2",
			"serif/stage3",
			"serif/stage4",
			"serif/stage5",
			"serif/stage6",
			"serif/stage7",
			"serif/stage8",
			"serif/stage9",
			"serif/stage10",
		};
		// cnt is the slot in App.serifs, so the order of serifTable decides placement: stage1 goes
		// to slot 0 and stage10 to slot 9.
		int cnt = 0;
		VelriNex.App.serifs = new string[serifTable.Length][];

		foreach (string file in serifTable) {

			
			//csv読み込み
			using(WWW www = new WWW(VelriNex.Server.APP_ROOT + "/" + VelriNex.App.LANGUAGE_ROOT + "/" + file + ".txt") ){
				
				//file読み込みまでwait
				yield return www;
				
				////サーバーからの取得を失敗したら、resources内csvから受取(アプリケーションでは制御できない)
				if(www.error != null){
					text = Resources.Load<TextAsset>(VelriNex.App.LANGUAGE_ROOT+"/"+file ).text;	
				}
				////取得成功だったら、取得したテキスト保存
				else{
					// The serif subfolder is created on the first successful download, because the
					// earlier check only made the language root.
					if(Directory.Exists(Application.persistentDataPath + "/" + VelriNex.App.LANGUAGE_ROOT + "/serif")){
						File.WriteAllText(Application.persistentDataPath + "/" + VelriNex.App.LANGUAGE_ROOT  + "/" + file + ".txt",www.text);	
					}else{
						Directory.CreateDirectory(Application.persistentDataPath + "/" + VelriNex.App.LANGUAGE_ROOT + "/serif");
						File.WriteAllText(Application.persistentDataPath + "/" + VelriNex.App.LANGUAGE_ROOT  + "/" + file + ".txt",www.text);	
					}
					text = www.text;
				}
				// cnt still advances after a failed or short file, which leaves that slot as it
				// was.
				LoadSerifCSV(text,cnt);
			}
			cnt++;
		}



	}
	/// <summary>
	/// Strips carriage returns, splits on line feeds and stores every line, including the first and
	/// any trailing empty one. Text with fewer than two lines leaves the slot untouched.
	/// </summary>
	void LoadSerifCSV(string csv,int stage) {
		
		// "\n"[0] is the char '\n', which selects the Split(char) overload.
		string[] lines = csv.Replace("\r",string.Empty).Split("\n"[0]);
		
		if (lines.Length < 2) {
			return;
		}

		VelriNex.App.serifs[stage] = lines;

	}

	/// <summary>
	/// The first line is skipped as a header and the last split element is dropped. For example,
	/// "h\na\nb\n" splits into four elements and yields the two rows a and b.
	/// </summary>
	void LoadItemCSV(string csv) {
		
		string[] lines = csv.Replace("\r",string.Empty).Split("\n"[0]);
		
		if (lines.Length < 2) {
			return;
		}
		
		VelriNex.App.item  = new string[lines.Length - 2][];
		
		for (int i = 1; i < lines.Length - 1 ; i++) {
			
			//App.item[0]=TXT_COLUMN.index
			VelriNex.App.item[i- 1] = lines[i].Split(","[0]);

		}
	}

	/// <summary>
	/// Rows are keyed by their first column, and Dictionary.Add throws ArgumentException if two
	/// rows share a key.
	/// </summary>
	void LoadSimplePopupCSV(string csv) {
		
		string[] lines = csv.Replace("\r",string.Empty).Split("\n"[0]);
		
		if (lines.Length < 2) {
			return;
		}
		VelriNex.App.simplePopup = new Dictionary<string, string[]>();
		for (int i = 1; i < lines.Length - 1 ; i++) {
			string[] array = lines[i].Split(","[0]);
			VelriNex.App.simplePopup.Add(array[0],array);
			
		}
	}
	
	/// <summary>
	/// Uses the same header and trailing-line handling as LoadItemCSV, but fills App.chara.
	/// </summary>
	void LoadProdCSV(string csv) {
		
		string[] lines = csv.Replace("\r",string.Empty).Split("\n"[0]);
		
		if (lines.Length < 2) {
			return;
		}
		
		VelriNex.App.chara  = new string[lines.Length - 2][];
		
		for (int i = 1; i < lines.Length - 1 ; i++) {
			
			
			//App.chara[index][TXT_COLUMN]
			VelriNex.App.chara[i- 1] = lines[i].Split(","[0]);

		}
	}

	/// <summary>
	/// Every line with at least two comma fields adds an entry, including a header line if it has
	/// two fields.
	/// </summary>
	void LoadTapCSV(string csv) {
		
		string[] lines = csv.Replace("\r",string.Empty).Split("\n"[0]);
		if (lines.Length < 2) {
			return;
		}
		foreach (string line in lines) {

			string[] array = line.Split(","[0]);
			if(array.Length < 2){
				//解除テーブルではない
				continue;
			}
			int unlockId = 0;
			// If TryParse fails, unlockId is 0, so a non-numeric first field is stored under id 0.
			int.TryParse(array[0],out unlockId);
			VelriNex.App.tapUnlockList.Add(unlockId,array[1]);
		}
	}
	
	/// <summary>
	/// Uses the same header and trailing-line handling as LoadItemCSV, storing the rows as
	/// App.goaldata.
	/// </summary>
	void LoadGoalCSV (string csv) {
		
		string[] lines = csv.Replace("\r",string.Empty).Split("\n"[0]);
		
		if (lines.Length < 2) {
			return;
		}
		
		VelriNex.App.goaldata = new string[lines.Length - 2][];
		
		for (int i = 1; i < lines.Length - 1; i++) {
			
			VelriNex.App.goaldata[i- 1] = lines[i].Split(","[0]);
		}
	}

	/// <summary>
	/// Uses the same header and trailing-line handling as LoadItemCSV, storing the rows as
	/// App.enemy.
	/// </summary>
	void LoadEnemyCSV(string csv) {
		
		string[] lines = csv.Replace("\r",string.Empty).Split("\n"[0]);
		
		if (lines.Length < 2) {
			return;
		}
		
		VelriNex.App.enemy = new string[lines.Length - 2][];
		
		for (int i = 1; i < lines.Length - 1; i++) {
			
			VelriNex.App.enemy[i- 1] = lines[i].Split(","[0]);
		}
	}
	
	/// <summary>
	/// Each data row becomes a float row. Other methods read it by stage-1, using columns 5, 6 and
	/// 7 and the LEVELDESIGN_CSV indices.
	/// </summary>
	void LoadLevelDesignCSV(string csv) {
		
		string[] lines = csv.Replace("\r",string.Empty).Split("\n"[0]);
		
		if (lines.Length < 2) {
			return;
		}
		
		VelriNex.App.levelDesign = new float[lines.Length][];
		
		for (int i = 1; i < lines.Length - 1; i++) {
			Debug.Log( lines[i]);
			string[] arry = lines[i].Split(","[0]);
			VelriNex.App.levelDesign[i- 1] = new float[arry.Length];
			for (int j = 0; j < arry.Length; j++) {
				// float.TryParse stores 0 when a cell does not parse.
				float.TryParse(arry[j],out VelriNex.App.levelDesign[i- 1][j]);
			}

		}
	}

	/// <summary>
	/// Copies each data row field by field into App.storyTexts.
	/// </summary>
	void LoadSubStoryCSV(string csv) {
		
		string[] lines = csv.Replace("\r",string.Empty).Split("\n"[0]);
		
		if (lines.Length < 2) {
			return;
		}
		
		VelriNex.App.storyTexts = new string[lines.Length][];
		
		for (int i = 1; i < lines.Length - 1; i++) {
			
			string[] arry = lines[i].Split(","[0]);
			VelriNex.App.storyTexts[i- 1] = new string[arry.Length];
			for (int j = 0; j < arry.Length; j++) {
				Debug.Log(arry[j]);
				VelriNex.App.storyTexts[i- 1][j] = arry[j];
			}
		}
	}
	//初期化 * csvからの読み込み後
	void InitAppData () {
		
		// App.chara must already be filled by LoadProdCSV, so this only runs after LoadCSV has
		// completed.
		VelriNex.App.charaCost = new decimal [VelriNex.App.chara.Length];
		VelriNex.App.charaNum = new int [VelriNex.App.chara.Length];
		VelriNex.App.borrowNum = new int [VelriNex.App.chara.Length];
		VelriNex.App.charaSpeed = new decimal [VelriNex.App.chara.Length];	
		
		Debug.Log("-----------------------");
		Debug.Log("初期化します");
		Debug.Log("-----------------------");
		//初期化
		PlayerPrefs.DeleteAll();
		
		//キャラ配置
		for (int i= 0; i < VelriNex.App.chara.Length; i++) {
			
			int num = 0;
			// The starting count comes from the NUM column, and unparseable text gives 0.
			int.TryParse(VelriNex.App.chara[i][(int)VelriNex.CHARA_COLUMN.NUM],out num);
			VelriNex.App.charaNum[i] = num;	
			VelriNex.App.borrowNum[i] = 0;
			VelriNex.App.charaSpeed[i] = 0m;
			VelriNex.App.charaCost[i] = 0;
		}

		VelriNex.App.itemNum = new int [VelriNex.App.item.Length];
		VelriNex.App.itemLimit = new int [VelriNex.App.item.Length];
		VelriNex.App.itemCost= new decimal [VelriNex.App.item.Length];
		
		//アイテム配置
		for (int i= 0; i < VelriNex.App.item.Length; i++) {
			// Rows shorter than the number of ITEM_CSV names are skipped, so their num, limit and
			// cost stay 0.
			if(VelriNex.App.item[i].Length < Enum.GetNames (typeof(VelriNex.ITEM_CSV)).Length) {
				continue;
			}
			int num = 0;
			int.TryParse(VelriNex.App.item[i][(int)VelriNex.ITEM_CSV.NUM],out num);
			VelriNex.App.itemNum[i] = num;
			int.TryParse(VelriNex.App.item[i][(int)VelriNex.ITEM_CSV.LIMIT],out VelriNex.App.itemLimit[i]);
			VelriNex.App.itemCost[i] = num;
			// decimal.TryParse writes its out argument even on failure, so the cost ends as the
			// parsed COST or 0.
			decimal.TryParse(VelriNex.App.item[i][(int)VelriNex.ITEM_CSV.COST],out VelriNex.App.itemCost[i]);
		}
		VelriNex.App.dailywork = new int[VelriNex.App.DAILYWORK_MAX];
		VelriNex.App.omoide = new int[VelriNex.App.OMOIDE_MAX];
		VelriNex.App.cntLookedStory = new int[VelriNex.App.STORY_MAX];

		// Builds one bool row per ANNOTATION_COLUMN name, sized to match the array it flags, with
		// the PROD row fixed at four entries.
		VelriNex.App.isAnnotation = new bool[System.Enum.GetNames (typeof(VelriNex.ANNOTATION_COLUMN)).Length][];
		VelriNex.App.isAnnotation[(int)VelriNex.ANNOTATION_COLUMN.DAILYWORK] = new bool[VelriNex.App.dailywork.Length];
		VelriNex.App.isAnnotation[(int)VelriNex.ANNOTATION_COLUMN.OMOIDE] = new bool[VelriNex.App.omoide.Length];
		VelriNex.App.isAnnotation[(int)VelriNex.ANNOTATION_COLUMN.STORY] = new bool[VelriNex.App.cntLookedStory.Length];
		VelriNex.App.isAnnotation[(int)VelriNex.ANNOTATION_COLUMN.PROD] = new bool[4];
		// Init treats an empty "cntLookedStory_0" user entry as a first run.
		VelriNex.App.cntLookedStory[0] = 1;
		VelriNex.App.stage = 1;
		// Init later checks this "stage" pref to decide whether to restart the tutorial.
		PlayerPrefs.SetInt("stage",VelriNex.App.stage);
		VelriNex.App.touchID = 0;
		VelriNex.App.spAttackID = 1;
		VelriNex.App.goalCnt = 0;
		VelriNex.App.ResetProd();
		VelriNex.App.tapCnt = 0;
		VelriNex.App.prodBoostSpeed = 1m;
		
		// Only stage 1's gauge goal is read here, and Update reads "exp_gage_<stage>" whenever the
		// stage changes.
		decimal.TryParse(VelriNex.Server.GetBind("exp_gage_1"),out VelriNex.App.gageGoal );
		VelriNex.App.tapGageMax = 30;
		VelriNex.App.storyPage = 0;
		VelriNex.App.highStoryPage = 0;

		VelriNex.App.dailywork[(int)VelriNex.DAILYWORK_KIND.PROD] = 1;
		
		
		//日常レコードは「0」から
		VelriNex.App.omoide[(int)VelriNex.OMOIDE_KIND.DAY] = 0;
		//日常レコード以外は「-1」に初期化する
		for (int i = 1; i < VelriNex.App.omoide.Length; i++) {
			// The loop starts at 1, so index 0 keeps the value set just above.
			VelriNex.App.omoide[i] = -1;
		}
		//画面配置を元に戻す
		VelriNex.App.nowtapscreen = new int[] { 0, 1, 2 };

		VelriNex.App.isAnnotation[(int)VelriNex.ANNOTATION_COLUMN.DAILYWORK][(int)VelriNex.DAILYWORK_KIND.PROD] = true;

		// Copies the freshly seeded App state into the user store, which Init then saves.
		UserDataManager.AppToUser();
	}
	
	/// <summary>
	/// Runs in a fixed order: download tables, load user data, seed or restore state, wait for the
	/// loading animation, then enable children and open the home scene or the story.
	/// </summary>
	IEnumerator Init () {
		isGameRoot = false;
		// Blocks until every table and stage file has been fetched and parsed.
		yield return StartCoroutine (LoadCSV() );


		//サーバーサイドの情報をロード
		VelriNex.User.Load();

		// Decides whether the opening story plays once setup finishes.
		bool isOpening = true;
		//サーバー側の保存に記録が無かったら、ゲーム初回と判断す
		if (VelriNex.User.GetData("cntLookedStory_" + 0) == string.Empty ) {
			InitAppData()	;
			VelriNex.User.Save();
			isOpening=true;
		}else{//記録があったら、ゲーム中だった

			UserDataManager.UserToApp();
			// A missing "stage" pref or the tutorial stage restarts the tutorial. Production,
			// gauges and timers are reset, and the unlock, enable and completion flags are removed.
			if(!PlayerPrefs.HasKey("stage") || PlayerPrefs.GetInt("stage") == (int)VelriNex.STAGE.TUTORIAL){

				VelriNex.App.prod = 0m;
				VelriNex.App.tapGage = 0;
				VelriNex.App.boostTimer = 0f;
				VelriNex.App.socialSpreadTimer = 0f;

				//特殊解除情報を削除して、チュートリアルさせる
				for (int i = 1; i <= 18; i++) {
					// Removes the paired keys "T1S"/"T1G" through "T18S"/"T18G".
					VelriNex.User.DeleteData("T"+i+"S");
					VelriNex.User.DeleteData("T"+i+"G");
				}
				VelriNex.User.DeleteData("enable_sns_boost");
				VelriNex.User.DeleteData("enable_enemy_touch");
				VelriNex.User.DeleteData("enable_shop_boost");
				VelriNex.User.DeleteData("enable_exp_touch");
				VelriNex.User.DeleteData("tutorial_complete");
			}else{
				//チュートリアルだったか。
				VelriNex.User.SetData<int>("tutorial_complete",1);
				// Any saved stage past the tutorial grants the completion flag and all four enable
				// flags again on each start.
				VelriNex.User.SetData<int>("enable_sns_boost",1);
				VelriNex.User.SetData<int>("enable_enemy_touch",1);
				VelriNex.User.SetData<int>("enable_shop_boost",1);
				VelriNex.User.SetData<int>("enable_exp_touch",1);
			}

			VelriNex.App.isStoryModeAnim = false;
			isOpening= false;
		}

		omoide=new int[VelriNex.App.omoide.Length];
		for (int i = 0; i < omoide.Length; i++) {
			omoide[i] = VelriNex.App.omoide[i];
		}
		
		// Each start begins with no enemy present and an appear counter of 0.
		VelriNex.App.enemyAppearCheckCnt = 0;
		VelriNex.App.isEnemyExist =false;
		stage = VelriNex.App.stage;
		meiwaku_icon = Resources.Load<Sprite> ("Image/meiwaku_icon/meiwaku_" + VelriNex.App.stage + "_0");

		// Start sets isLoadingAnim to true, and this loop waits one frame at a time until other
		// code clears it.
		while (VelriNex.App.isLoadingAnim) {
			yield return null;
		}

		// From this point Update's isGameRoot guard no longer blocks.
		isGameRoot = true;

		// Re-enables the children that Awake switched off.
		foreach (Transform child in this.gameObject.transform) {
			child.gameObject.SetActive(true);
		}
		
		// If the binding is missing or unparseable, TryParse leaves notificationInterval at 0.
		long.TryParse(VelriNex.Server.GetBind("notification_interval"),out VelriNex.App.notificationInterval);
		BackGroundManager.instance.OnBackGroundCalc();

		CameraUtility.instance.SceneTrans("HomeScene");
		// UpdateSerif needs this object to parent spawned buttons and to toggle visibility in
		// Update.
		HomeSerifCollector = GameObject.Find ("HomeSerifCollector");
		VelriNex.App.effectDisappearCollector = GameObject.Find ("EffectDisAppearCollector");
		VelriNex.App.effectGetAngerCollector = GameObject.Find ("EffectGetAngerCollector");

		//数値アニメ用
		VelriNex.App.iconGageFatherPos = GameObject.Find("tap_status").transform.position;
		VelriNex.App.homeAnimationID = 1;

		


		// Only a first run opens story 1 after the home scene has been set.
		if(isOpening){
			StoryController.instance.StoryInit(1);
			CameraUtility.instance.SceneTrans("StoryModeScene");
		}
	}

	/// <summary>
	/// Hides all children until Init has finished loading.
	/// </summary>
	void Awake () {
		//-------scene冒頭だけ、中身をfalseにしておく
		foreach (Transform child in this.gameObject.transform) {
			child.gameObject.SetActive (false);
		}
	}

	// Use this for Initialization
	void Start () {

		// Raised before the loading scene starts, and Init waits for it to be cleared.
		VelriNex.App.isLoadingAnim = true;
		CameraUtility.instance.SceneTrans("LoadingScene");
		StartCoroutine (Init() );
	}
	
	float resumeClockTimer = 0;
	float serifRegistTimer = 0f;
	float adserifRegistTimer = 0f;
	float prodSellTimer = 0f;
	public double debugHighProd;
	/// <summary>
	/// Mirrors App.isEnemyExist from the previous frame.
	/// </summary>
	bool isEnemyExist = false;
	// Update is called once per frame
	void Update () {
		//progress始まり
		if (!VelriNex.App.isInit) {
			return;
		
		}
		//勝利だあああ
		if (VelriNex.App.isFinish) {
			return;
		}
		//初期化待ち
		if(!isGameRoot) {
			return;
		}

		//loadingアニメの中断
		if(VelriNex.App.isLoadingAnim){
			return;
		}


		// The resume clock runs even during story mode, because that check comes later.
		resumeClockTimer += Time.deltaTime;
		// App.resumeTimer, the server's time in seconds, counts on through unpaused play, one
		// whole second at a time.
		if (resumeClockTimer >= 1) {
			VelriNex.App.resumeTimer++;
			resumeClockTimer -= 1;
		}
		

		// Story mode freezes every system below this point.
		if(VelriNex.App.isStoryModeAnim){
			return;
		}
		//セリフを商品更新前に管理しよう

		if (!VelriNex.App.isEnemyExist) {
			// No new text buttons appear and no product sells while an enemy is present.
			UpdateSerif();
			UpdateProd();
		}
		if(VelriNex.App.isEnemyExist != isEnemyExist){
			isEnemyExist = VelriNex.App.isEnemyExist;
		}

		debugStoryPage = VelriNex.App.storyPage;
		debugStoryPageMax = VelriNex.App.StoryPageMAX;
		debugHighStoryPage = VelriNex.App.highStoryPage;

		UpdateEnemyDamage();

		// A boost lasts while boostTimer is positive. Once it reaches zero or below, the speed is
		// reset to 1 every frame.
		if (VelriNex.App.boostTimer > 0) {
			VelriNex.App.boostTimer -= Time.deltaTime;

		} else {
			//boost Reset
			VelriNex.App.prodBoostSpeed = 1m;
		}

		if (VelriNex.App.socialSpreadTimer > 0) {
			VelriNex.App.socialSpreadTimer -= Time.deltaTime;
		}

		debugHighProd = (double)VelriNex.App.highProd;
		// On a stage change the story page resets and the gauge goal is reloaded. For stage 3,
		// "exp_gage_3" is read.
		if (stage != VelriNex.App.stage) {
			VelriNex.App.storyPage = 0;
			stage = VelriNex.App.stage;
			decimal.TryParse(VelriNex.Server.GetBind("exp_gage_"+stage),out VelriNex.App.gageGoal );
			meiwaku_icon = Resources.Load<Sprite> ("Image/meiwaku_icon/meiwaku_" + VelriNex.App.stage + "_0");
		}

		if (VelriNex.App.isEnemyExist) {
			HomeSerifCollector.SetActive(false);
		} else {
			HomeSerifCollector.SetActive(true);
		}


		UpdateEnemyEntry();

		// The popup-free time is counted, and a save happens after more than 30 seconds of it.
		// Autosave and tpsCnt pause while a popup is open.
		if(VelriNex.App.nowPopupObj == null){
			VelriNex.App.tpsCnt++;
			
			timerAutoSave += Time.deltaTime;

			if (timerAutoSave  > 30) {
				timerAutoSave  = 0;
				VelriNex.User.Save();
			}
		}
	}
	static int adserifcnt = 0;

	
	private GameObject HomeSerifCollector;
	/// <summary>
	/// Row stage-1 of levelDesign gives the seconds between text spawns (column 5), the seconds
	/// between ad spawns (column 6) and the spawn interval used while socialSpreadTimer runs
	/// (column 7).
	/// </summary>
	void UpdateSerif () {

		float speed = VelriNex.App.levelDesign [VelriNex.App.stage - 1][5];
		float adspeed = VelriNex.App.levelDesign [VelriNex.App.stage - 1][6];
		serifRegistTimer += Time.deltaTime;				
		adserifRegistTimer += Time.deltaTime;				
		if (VelriNex.App.socialSpreadTimer > 0) {
			speed = VelriNex.App.levelDesign [VelriNex.App.stage - 1][7];

		}

		// Ad buttons need the "admode" binding set to "1", a positive interval, and fewer than 3
		// already counted. adSerifCnt is not lowered in this method.
		if (VelriNex.Server.GetBind("admode") == "1" && adspeed > 0 && adserifRegistTimer > adspeed && VelriNex.App.adSerifCnt < 3) {
			adserifRegistTimer = 0;
			GameObject adSerif = 
				VelriNex.Util.CreateGameObject (
					"Prefab/AdSerifButton",
					"AdSerifButton",
					HomeSerifCollector.transform
				);
			float basicX = 0; 
			float basicY = 0; 
			float basicZ = 0; 
			
			// This is a world position, so x falls in 1300 to 1940 and y in -2620 to -2000, unlike
			// regular buttons, which use localPosition.
			basicX = UnityEngine.Random.Range (0, 640f) + 1300f; 
			basicY = -UnityEngine.Random.Range (80f,700f) - 1920f;
			
			// Each higher count moves z slightly nearer. For example, a count of 10 gives -6.01.
			basicZ = -6.0f - (showingSerifNum * 0.001f);
			
			adSerif.transform.position = new Vector3 (basicX, basicY, basicZ);
			VelriNex.App.adSerifCnt++;
		}
		if (serifRegistTimer > speed) {
			serifRegistTimer = 0;
			
			// The count stops at ShowingSerifNumMAX.
			if (VelriNex.App.showingSerifNum < VelriNex.App.ShowingSerifNumMAX) {
				VelriNex.App.showingSerifNum++;
			}
		}
		
		if (VelriNex.App.showingSerifNum != showingSerifNum) {
			float basicX = 0; 
			float basicY = 0; 
			float basicZ = 0; 
			
			if (HomeSerifCollector == null) {
				//初期化前は入らない
				return;
			}
			// Creates one button per missing count. Going from 2 to 4 makes two buttons, at z
			// -6.003 and -6.004.
			while (VelriNex.App.showingSerifNum > showingSerifNum) {
				showingSerifNum++;
				
				GameObject serif = 
					VelriNex.Util.CreateGameObject (
					"Prefab/SerifButton",
					"SerifButton",
					HomeSerifCollector.transform
				);
				
				basicX = UnityEngine.Random.Range (-320.0f, 320.0f); 
				// The local y falls between -480 and 480.
				basicY = -UnityEngine.Random.Range (-480f,480f); 

				basicZ = -6.0f - (showingSerifNum * 0.001f);
				
				serif.transform.localPosition = new Vector3 (basicX, basicY, basicZ);
			}
			// If App.showingSerifNum has dropped, the local count just follows it and no buttons
			// are removed here.
			showingSerifNum = VelriNex.App.showingSerifNum;
		}
	}


	/// <summary>
	/// Sets the clear-animation flag and creates the popup without a parent transform.
	/// </summary>
	private void ShowClearPopup(){
		VelriNex.App.isClearAnim = true;

		VelriNex.Util.CreateGameObject(
			"Prefab/ClearPopup",
			"ClearPopup",
			null
		);

	}
	void UpdateEnemyEntry () {

		//誰か来てたら、処理しない
		if (VelriNex.App.isEnemyExist) {
			return;
		}
		//チュートリアル中は、即やってくる
		if (!VelriNex.User.IsUserData ("tutorial_complete")) {
			// Before the tutorial is complete this method does not increase the counter, so a
			// spawn waits for other code to push it past 1000.
			if(VelriNex.App.enemyAppearCheckCnt > 1000){
				VelriNex.App.enemyAppearCheckCnt=0;
				VelriNex.App.RegistEnemy(0,"出現中","0",System.DateTime.Now.ToString("MM/dd HH:mm"));
			}
			return;
		}
		//ポップアップ(無視できるやつでも)が表示中は、来ない。
		if (VelriNex.App.nowPopupObj != null) {
			return;
		}
		timerEnemy += Time.deltaTime;
		// Each whole second without a popup or an enemy adds one to the counter. When the counter
		// reaches the stage's BOMBSPAN value, an enemy is registered; with BOMBSPAN 60 that is
		// after 60 such seconds.
		if (timerEnemy >= 1) {
			timerEnemy=0;
			VelriNex.App.enemyAppearCheckCnt++;
			if( VelriNex.App.enemyAppearCheckCnt >= VelriNex.App.levelDesign[VelriNex.App.stage-1][(int)VelriNex.LEVELDESIGN_CSV.BOMBSPAN] ){

				VelriNex.App.enemyAppearCheckCnt=0;

				VelriNex.App.RegistEnemy(0,"出現中","0",System.DateTime.Now.ToString("MM/dd HH:mm"));
			}
		}
	}
	// 商品はホームでだけ売れる: 1秒に1個、touchPower円
	void UpdateProd () {
		// Sells once per second, using one unit of tapGage for touchPower. A gauge of 30 therefore
		// lasts 30 seconds in HomeScene, and the timer resets each second even when nothing sells.
		prodSellTimer += Time.deltaTime;
		if (prodSellTimer >= 1) {
			prodSellTimer = 0;
			if (VelriNex.App.tapGage > 0 && VelriNex.App.sceneName == "HomeScene") {
				VelriNex.App.tapGage--;
				VelriNex.App.AddProd(VelriNex.App.touchPower);
			}
		}
	}
	// 敵の風評被害タイマー処理
	void UpdateEnemyDamage () {
		
		//敵が来ていなかったら、処理しない
		if (!VelriNex.App.isEnemyExist) {
			return;
		}

		//ダメージモーション直後
		VelriNex.App.timerEnemyDwell += Time.deltaTime;		
		//ダメージ量計算
		if (VelriNex.App.timerEnemyDwell >= VelriNex.App.levelDesign[VelriNex.App.stage-1][(int)VelriNex.LEVELDESIGN_CSV.CHASEDEALY]) {
			// After the CHASEDEALY delay, damage scales with current prod and frame time. With
			// prod 1000, COST 0.05 and deltaTime 0.02, dmg is -1, and the running sum collects
			// these negative values.
			decimal dmg = -VelriNex.App.prod * (decimal)VelriNex.App.levelDesign[VelriNex.App.stage-1][(int)VelriNex.LEVELDESIGN_CSV.COST] * (decimal)UnityEngine.Time.deltaTime;
			VelriNex.App.SubProd(dmg);
			VelriNex.App.enemyDamageSum += dmg;
		} 

		//チュートリアル中と、ストーリ開始時は来ない
		if (!VelriNex.User.IsUserData ("tutorial_complete")) {
			return;
		}
		
		//消えていく。
		if (VelriNex.App.timerEnemyDwell >=  VelriNex.App.levelDesign[VelriNex.App.stage-1][(int)VelriNex.LEVELDESIGN_CSV.REMOVE]) {
			VelriNex.App.timerEnemyDwell=0;
			VelriNex.App.isEnemyExist = false;
		
			if (VelriNex.App.enemyDamageSum == 0) {
				VelriNex.App.enemyLog [0, (int)VelriNex.ENEMY_COLUMN.VALUE] = "被害なし";
			}else{
				VelriNex.User.SetData("enemyDamageSum",string.Empty + VelriNex.App.enemyDamageSum);
				// The int cast truncates toward zero, so -12.7 is logged as -12.
				VelriNex.App.enemyLog [0, (int)VelriNex.ENEMY_COLUMN.VALUE] = string.Empty + (int)VelriNex.App.enemyDamageSum;
			}
			//ダメージ量をリセット
			VelriNex.App.enemyHP = VelriNex.App.enemyHPMAX;
			VelriNex.App.enemyDamageSum = 0;
		}
	}


}
