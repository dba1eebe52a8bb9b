/*
 * Bridges the game's static App state and the User key-value store: AppToUser turns every App
 * field into string entries, UserToApp parses them back, and the pause and quit handlers run
 * AppToUser followed by User.Save. Arrays are stored as a NAME_MAX length entry plus one entry per
 * index, and loading reallocates each array from that length before filling it. The static field
 * holds one component instance, and any duplicate destroys itself. The savedata array shows the
 * raw store; it can be edited there and pushed back with ForceApply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VelriNex;

/// <summary>
/// データの保存読み込みを行う.
/// GetDataを行ない、SetData→Saveの順で保存処理を行う.
/// </summary>
public class UserDataManager : MonoBehaviour {

  /// <summary>
  /// Set by the first Awake to run; any later instance destroys its GameObject before reaching that
  /// assignment, so this keeps pointing at the first one.
  /// </summary>
  public static UserDataManager instance;

	/// <summary>
	/// Serializable key/value pair so that savedata can be shown and edited as a plain list.
	/// </summary>
	[Serializable]
	public struct SaveData{
		public string key;
		public string value;
	};
	
	/// <summary>
	/// Snapshot of the User store filled by DispUpdate and written back by ForceApply; nothing else
	/// keeps it in step with the store.
	/// </summary>
	public SaveData[] savedata;

	/// <summary>
	/// Rebuilds savedata from the dictionary returned by User.CheckData, one entry per key, in the
	/// order the dictionary yields its keys. Copying the keys into an array first lets one index
	/// walk both the key list and savedata.
	/// </summary>
	public void DispUpdate()
	{
		var dictionary = User.CheckData();
		var keys = new string[dictionary.Count];
		savedata = new SaveData[dictionary.Count];
		
		dictionary.Keys.CopyTo(keys, 0);
		
		for (int i = 0; i < keys.Length; i++)
		{
			savedata[i].key = keys[i];
			savedata[i].value = dictionary[keys[i]];
		}
	}

	/// <summary>
	/// Writes every savedata pair into the User store, then runs UserToApp so App reflects the
	/// edited values. User.Save is not called here, unlike in the pause and quit handlers.
	/// </summary>
	public void ForceApply()
	{
		for(int i = 0; i < savedata.Length; ++i)
		User.SetData(savedata[i].key, savedata[i].value);
		UserToApp();
	}

	
	void Awake(){
		//UnityのAwakeとは動作が異なる。こっちのAwakeでは二重に生成されたらDestroyするだけ。
		
		//既にクラスのインスタンスが存在するなら
		if (instance != null){
			//自分のGameObjectを削除してAwake処理を終了
			Destroy(gameObject);
			return;
		}
		
		//生成したインスタンスをstatic変数に代入
		instance = this;
	}

	/// <summary>
	/// Saves only when the app goes into pause (isPause true); resuming does nothing. The flag logs
	/// run before the early return, so they appear even when the save is skipped.
	/// </summary>
	void OnApplicationPause(bool isPause)
	{
    Debug.Log("isInit:" + App.isInit);
    Debug.Log("isFinish:" + App.isFinish);
    Debug.Log("isLoadingAnim:" + App.isLoadingAnim);

    if (User.GetData("resumeTimer") == string.Empty)
    {
      // 初回時のpauseにより、セーブデータとして保存しているresumeTimerがstringのDefaule値：EmptyのままOnAppllicationQuitが実行されると、セーブデータが初期化されてしまう問題の対策
      return;
    }
    if (isPause)
    {
      AppToUser();
      User.Save();
    }
	}

	/// <summary>
	/// Marks App as finishing first, then saves only when App.isInit is true and App.isLoadingAnim
	/// is false; otherwise only a log line is written and the store is not touched.
	/// </summary>
	void OnApplicationQuit()
	{
		App.isFinish = true;

    if (App.isInit && !App.isLoadingAnim)
    {
      //起動→即終了を行うと、登録されている途中のデータに上書きされてしまいデータが壊れる
      AppToUser();
      User.Save();
      Debug.Log("お疲れさまです.");
    }
    else
    {
      Debug.Log("すぐに終了した.");
    }
	}

	/// <summary>
	/// The "" + value concatenations format each value with its ToString, so numbers use the
	/// current culture, matching the culture-dependent TryParse calls in UserToApp. Persisting is
	/// left to User.Save, which both callers here run next.
	/// </summary>
	public static void AppToUser()
	{
		Debug.Log("App -> User");

		User.SetData("stage", "" + App.stage);
		User.SetData("prod", "" + App.prod);
		User.SetData("loopcnt", "" + App.loopcnt);
		User.SetData("touchID", "" + App.touchID);
		User.SetData("spAttackID", "" + App.spAttackID);
		User.SetData("tapcnt", "" + App.tapCnt);
		User.SetData("touchDamage", "" + App.touchPower);
		User.SetData("boostTimer", "" + App.boostTimer);
		User.SetData("socialSpreadTimer", "" + App.socialSpreadTimer);
		User.SetData("backgroundID", "" + App.backgroundID);
		User.SetData("BGM_ID", "" + App.BGM_ID);
		User.SetData("prodBoostSpeed", "" + App.prodBoostSpeed);
		User.SetData("enemyID", "" + App.enemyID);
		User.SetData("enemyGold", "" + App.enemyGold);
		User.SetData("enemyScale", "" + App.enemyScale);
		User.SetData("enemySpriteID", "" + App.enemySpriteID);
		User.SetData("enemySpeed", "" + App.enemySpeed);
		User.SetData("username", "" + App.username);
		User.SetData("enemyDamageSum", "" + App.enemyDamageSum);
		User.SetData("goalCnt", "" + App.goalCnt);
		User.SetData("rankMax", "" + App.rankMax);
		User.SetData("ruikeiProd", "" + App.ruikeiProd);
		// Written from App.resumeTimer, but UserToApp reads this key into App.oldResumeTimer;
		// OnApplicationPause also checks this key for emptiness before saving.
		User.SetData("resumeTimer", "" + App.resumeTimer);
		User.SetData("tapGage", "" + App.tapGage);
		User.SetData("tapGageMax", "" + App.tapGageMax);
		User.SetData("gageGoal", "" + App.gageGoal);
		User.SetData("highProd", "" + App.highProd);
		User.SetData("storyPage", "" + App.storyPage);
		User.SetData("highStoryPage", "" + App.highStoryPage);
		User.SetData("showingSerifNum", "" + App.showingSerifNum);
		// Each array's length goes under a _MAX key so that UserToApp can allocate the array
		// before reading its elements; for example, a borrowNum of length 3 yields borrowNum_MAX =
		// "3" plus borrowNum_0, borrowNum_1 and borrowNum_2.
		User.SetData("borrowNum_MAX", "" + App.borrowNum.Length);
		User.SetData("charaNum_MAX", "" + App.charaNum.Length);
		User.SetData("charaCost_MAX", "" + App.charaCost.Length);
		User.SetData("charaSpeed_MAX", "" + App.charaSpeed.Length);
		User.SetData("itemNum_MAX", "" + App.itemNum.Length);
		User.SetData("cntLookedStory_MAX", "" + App.cntLookedStory.Length);
		User.SetData("omoide_MAX", "" + App.omoide.Length);
		User.SetData("dailywork_MAX", "" + App.dailywork.Length);
		User.SetData("itemLimit_MAX", "" + App.itemLimit.Length);
		User.SetData("nowtapscreen_MAX", "" + App.nowtapscreen.Length);
		User.SetData("itemCost_MAX", "" + App.itemCost.Length);

		// ----- 例外のユーザー操作以外で使いまわさない配列
		for (int i = 0; i < App.borrowNum.Length; i++) User.SetData(string.Format("borrowNum_{0}", i), "" + App.borrowNum[i]);
		for (int i = 0; i < App.charaNum.Length; i++) User.SetData(string.Format("charaNum_{0}", i), "" + App.charaNum[i]);
		for (int i = 0; i < App.charaCost.Length; i++) User.SetData(string.Format("charaCost_{0}", i), "" + App.charaCost[i]);
		for (int i = 0; i < App.charaSpeed.Length; i++) User.SetData(string.Format("charaSpeed_{0}", i), "" + App.charaSpeed[i]);
		for (int i = 0; i < App.itemNum.Length; i++) User.SetData(string.Format("itemNum_{0}", i), "" + App.itemNum[i]);
		for (int i = 0; i < App.itemLimit.Length; i++) User.SetData(string.Format("itemLimit_{0}", i), "" + App.itemLimit[i]);
		for (int i = 0; i < App.itemCost.Length; i++) User.SetData(string.Format("itemCost_{0}", i), "" + App.itemCost[i]);
		for (int i = 0; i < App.cntLookedStory.Length; i++) User.SetData(string.Format("cntLookedStory_{0}", i), "" + App.cntLookedStory[i]);
		for (int i = 0; i < App.omoide.Length; i++) User.SetData(string.Format("omoide_{0}", i), "" + App.omoide[i]);
		for (int i = 0; i < App.dailywork.Length; i++) User.SetData(string.Format("dailywork_{0}", i), "" + App.dailywork[i]);
		for (int i = 0; i < App.nowtapscreen.Length; i++) User.SetData(string.Format("nowtapscreen_{0}", i), "" + App.nowtapscreen[i]);
		// -----

		// ----- App.enemyLogは配列の数値では無い
		for (int i = 0; i < 4; i++){
			// Exactly four rows are written whatever the array's size; columns 0, 2 and 3 are
			// copied, while STATUS is always an empty string, so UserToApp later passes an empty
			// status to App.RegistEnemy.
			User.SetData(string.Format("enemyLog_{0}_ID", i), App.enemyLog[i, 0]);
			User.SetData(string.Format("enemyLog_{0}_STATUS", i), "");
			User.SetData(string.Format("enemyLog_{0}_DAMAGE", i), App.enemyLog[i, 2]);
			User.SetData(string.Format("enemyLog_{0}_STARTTIME", i), App.enemyLog[i, 3]);
		}
		// -----

		User.SetData("tapscreenLV", "" + App.tapscreenLV);
		User.SetData("homeAnimationID", "" + App.homeAnimationID);

		// isAnnotation is jagged: rows 0 to 3 use the ENEMY_LOG, DAILY_WORK, OMOIDE and STORY key
		// prefixes, each with its own _MAX length. Each bool is written as "True" or "False",
		// which bool.TryParse reads back.
		User.SetData("isAnnotation_ENEMY_LOG_MAX", "" + App.isAnnotation[0].Length);
		User.SetData("isAnnotation_DAILY_WORK_MAX", "" + App.isAnnotation[1].Length);
		User.SetData("isAnnotation_OMOIDE_MAX", "" + App.isAnnotation[2].Length);
		User.SetData("isAnnotation_STORY_MAX", "" + App.isAnnotation[3].Length);
		for (int i = 0; i < App.isAnnotation[0].Length; i++) User.SetData("isAnnotation_ENEMY_LOG_" + (i), "" + App.isAnnotation[0][i]);
		for (int i = 0; i < App.isAnnotation[1].Length; i++) User.SetData("isAnnotation_DAILY_WORK_" + (i), "" + App.isAnnotation[1][i]);
		for (int i = 0; i < App.isAnnotation[2].Length; i++) User.SetData("isAnnotation_OMOIDE_" + (i), "" + App.isAnnotation[2][i]);
		for (int i = 0; i < App.isAnnotation[3].Length; i++) User.SetData("isAnnotation_STORY_" + (i), "" + App.isAnnotation[3][i]);
	}

	/// <summary>
	/// Restores App from the User store. Each TryParse sets its target to the type's default (0 or
	/// false) when the stored text is missing or unparsable, so a fresh store yields zeros rather
	/// than exceptions; username is the only value copied without parsing.
	/// </summary>
	public static void UserToApp()
	{
		Debug.Log("User -> App");

		int.TryParse(User.GetData("stage"), out App.stage);
		decimal.TryParse(User.GetData("prod"), out App.prod);
		decimal.TryParse(User.GetData("highProd"), out App.highProd);
		int.TryParse(User.GetData("loopcnt"), out App.loopcnt);
		int.TryParse(User.GetData("touchID"), out App.touchID);
		int.TryParse(User.GetData("spAttackID"), out App.spAttackID);
		int.TryParse(User.GetData("storyPage"), out App.storyPage);
		int.TryParse(User.GetData("highStoryPage"), out App.highStoryPage);
		int.TryParse(User.GetData("tapcnt"), out App.tapCnt);
		decimal.TryParse(User.GetData("touchDamage"), out App.touchPower);
		int.TryParse(User.GetData("backgroundID"), out App.backgroundID);
		int.TryParse(User.GetData("BGM_ID"), out App.BGM_ID);
		float.TryParse(User.GetData("boostTimer"), out App.boostTimer);
		float.TryParse(User.GetData("socialSpreadTimer"), out App.socialSpreadTimer);
		decimal.TryParse(User.GetData("prodBoostSpeed"), out App.prodBoostSpeed);
		int.TryParse(User.GetData("enemyID"), out App.enemyID);
		int.TryParse(User.GetData("enemyGold"), out App.enemyGold);
		float.TryParse(User.GetData("enemyScale"), out App.enemyScale);
		int.TryParse(User.GetData("enemySpriteID"), out App.enemySpriteID);
		float.TryParse(User.GetData("enemySpeed"), out App.enemySpeed);
		int.TryParse(User.GetData("tapGage"), out App.tapGage);
		int.TryParse(User.GetData("tapGageMax"), out App.tapGageMax);
		App.username = User.GetData("username");
		int.TryParse(User.GetData("goalCnt"), out App.goalCnt);
		decimal.TryParse(User.GetData("ruikeiProd"), out App.ruikeiProd);
		int.TryParse(User.GetData("rankMax"), out App.rankMax);
		// Read into App.oldResumeTimer rather than into the App.resumeTimer field that AppToUser
		// saves under this key.
		long.TryParse(User.GetData("resumeTimer"), out App.oldResumeTimer);
		decimal.TryParse(User.GetData("gageGoal"), out App.gageGoal);
		int.TryParse(User.GetData("homeAnimationID"), out App.homeAnimationID);
		
		// ----- 動的に配列を確保
		int length = 0;
		// length is reused for every array. A missing or bad _MAX entry makes TryParse set it to
		// 0, giving an empty array whose element loop below does nothing; a negative stored length
		// makes the allocation throw.
		int.TryParse(User.GetData("borrowNum_MAX"), out length); App.borrowNum = new int[length];
		int.TryParse(User.GetData("charaNum_MAX"), out length); App.charaNum = new int[length];
		int.TryParse(User.GetData("charaCost_MAX"), out length); App.charaCost = new decimal[length];
		int.TryParse(User.GetData("charaSpeed_MAX"), out length); App.charaSpeed = new decimal[length];
		int.TryParse(User.GetData("itemNum_MAX"), out length); App.itemNum = new int[length];
		int.TryParse(User.GetData("itemLimit_MAX"), out length); App.itemLimit = new int[length];
		int.TryParse(User.GetData("itemCost_MAX"), out length); App.itemCost = new decimal[length];
		int.TryParse(User.GetData("cntLookedStory_MAX"), out length); App.cntLookedStory = new int[length];
		int.TryParse(User.GetData("omoide_MAX"), out length); App.omoide = new int[length];
		int.TryParse(User.GetData("dailywork_MAX"), out length); App.dailywork = new int[length];
		int.TryParse(User.GetData("nowtapscreen_MAX"), out length); App.nowtapscreen = new int[length];
		// -----

		// ----- 例外のユーザー操作以外で使いまわさない配列
		for (int i = 0; i < App.borrowNum.Length; i++) int.TryParse(User.GetData("borrowNum_" + (i)), out App.borrowNum[i]);
		// Element loops run to the freshly allocated lengths, so keys beyond _MAX are ignored and
		// a missing element key leaves its slot at 0.
		for (int i = 0; i < App.charaNum.Length; i++) int.TryParse(User.GetData("charaNum_" + (i)), out App.charaNum[i]);
		for (int i = 0; i < App.charaCost.Length; i++) decimal.TryParse(User.GetData("charaCost_" + (i)), out App.charaCost[i]);
		for (int i = 0; i < App.charaSpeed.Length; i++) decimal.TryParse(User.GetData("charaSpeed_" + (i)), out App.charaSpeed[i]);
		for (int i = 0; i < App.itemNum.Length; i++) int.TryParse(User.GetData("itemNum_" + (i)), out App.itemNum[i]);
		for (int i = 0; i < App.itemLimit.Length; i++) int.TryParse(User.GetData("itemLimit_" + (i)), out App.itemLimit[i]);
		for (int i = 0; i < App.itemCost.Length; i++) decimal.TryParse(User.GetData("itemCost_" + (i)), out App.itemCost[i]);
		for (int i = 0; i < App.cntLookedStory.Length; i++) int.TryParse(User.GetData("cntLookedStory_" + (i)), out App.cntLookedStory[i]);
		for (int i = 0; i < App.omoide.Length; i++) int.TryParse(User.GetData("omoide_" + (i)), out App.omoide[i]);
		for (int i = 0; i < App.dailywork.Length; i++) int.TryParse(User.GetData("dailywork_" + (i)), out App.dailywork[i]);
		for (int i = 0; i < App.nowtapscreen.Length; i++) int.TryParse(User.GetData("nowtapscreen_" + (i)), out App.nowtapscreen[i]);
		// -----

		// ----- App.enemyLogは配列の数値では無い
		for (int i = 3; i >= 0; i--){
			// Rows are read from index 3 down to 0, so row 3 reaches App.RegistEnemy first; a row
			// is skipped when its ID does not parse as an int.
			int enemyID = 0;
			if (int.TryParse(User.GetData(string.Format("enemyLog_{0}_ID", i)), out enemyID))
				App.RegistEnemy(enemyID, User.GetData(string.Format("enemyLog_{0}_STATUS", i)), User.GetData(string.Format("enemyLog_{0}_DAMAGE", i)), User.GetData(string.Format("enemyLog_{0}_STARTTIME", i)));
		}
		// -----

		int.TryParse(User.GetData("showingSerifNum"), out App.showingSerifNum);
		int.TryParse(User.GetData("tapscreenLV"), out App.tapscreenLV);
		// Set to zero here; the enemyDamageSum entry written by AppToUser is not read back by this
		// method.
		App.enemyDamageSum = new decimal(0);

		// The outer array is sized by the number of ANNOTATION_COLUMN names, while rows 0 to 3 are
		// filled explicitly, so the enum needs at least four names for these assignments.
		App.isAnnotation = new bool[System.Enum.GetNames(typeof(ANNOTATION_COLUMN)).Length][];
		int.TryParse(User.GetData("isAnnotation_ENEMY_LOG_MAX"), out length); App.isAnnotation[0] = new bool[length];
		int.TryParse(User.GetData("isAnnotation_DAILY_WORK_MAX"), out length); App.isAnnotation[1] = new bool[length];
		int.TryParse(User.GetData("isAnnotation_OMOIDE_MAX"), out length); App.isAnnotation[2] = new bool[length];
		int.TryParse(User.GetData("isAnnotation_STORY_MAX"), out length); App.isAnnotation[3] = new bool[length];
		for (int i = 0; i < App.isAnnotation[0].Length; i++) bool.TryParse(User.GetData("isAnnotation_ENEMY_LOG_" + (i)), out App.isAnnotation[0][i]);
		for (int i = 0; i < App.isAnnotation[1].Length; i++) bool.TryParse(User.GetData("isAnnotation_DAILY_WORK_" + (i)), out App.isAnnotation[1][i]);
		for (int i = 0; i < App.isAnnotation[2].Length; i++) bool.TryParse(User.GetData("isAnnotation_OMOIDE_" + (i)), out App.isAnnotation[2][i]);
		for (int i = 0; i < App.isAnnotation[3].Length; i++) bool.TryParse(User.GetData("isAnnotation_STORY_" + (i)), out App.isAnnotation[3][i]);
    }

}
