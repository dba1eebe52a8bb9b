/*
 * Fills three rows of status icons: daily work, story and sub-story. It keeps copies of
 * App.dailywork and App.cntLookedStory and redraws any entry that changes. Clicks need tutorial
 * completion and pass through a shared App.isEventClickTrigger lock. Update releases that lock
 * once no popup is open and no face download is running. A daily-work click downloads a face image
 * and then opens a simple popup. A story click starts the story scene, and a sub-story click opens
 * a memoir popup.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using VelriNex;

public class StatusContents : MonoBehaviour
{
	string[] log = new string[4];

	int[] omoide;
	int[] story;
	int[] dailywork;

	/// <summary>
	/// Gives 9 daily-work icons (indices 0 to 8) and 11 story icons (indices 0 to 10).
	/// </summary>
	int STAGE_MAX = 10;

	Text statusboard;
	// The daily-work face is downloading: its popup is not open yet.
	bool isFaceLoading;

	// Use this for initialization
	void Start()
	{
		Transform trans;

		trans = transform.FindDeep("RowDailyWork").transform;
		dailywork = new int[App.dailywork.Length];
		Debug.Log("dailywork:" + App.dailywork.Length);
		for (int i = 0; i < STAGE_MAX - 1; i++) {
			Util.CreateGameObject("Prefab/StatusImage", "Image" + (i + 1), trans);
			dailywork[i] = App.dailywork[i];
			UpdateDailyWork(i);
		}

		trans = transform.FindDeep("RowSubStory").transform;
		story = new int[App.cntLookedStory.Length];
		Debug.Log("cntLookedStory:" + App.cntLookedStory.Length);
		// Creates sub-story Image2 to Image10. UpdateStory checks for a null sub-story object
		// before using one.
		for (int i = 1; i < STAGE_MAX; i++) {
			Util.CreateGameObject("Prefab/StatusImage", "Image" + (i + 1), trans);
		}

		trans = transform.FindDeep("RowStory").transform;
		story = new int[App.cntLookedStory.Length];
		// Story icons Image1 to Image11 are refreshed through 0-based indices 0 to 10.
		for (int i = 0; i < STAGE_MAX + 1; i++) {
			Util.CreateGameObject("Prefab/StatusImage", "Image" + (i + 1), trans);
			story[i] = App.cntLookedStory[i];
			UpdateStory(i);
		}

	}

	// Update is called once per frame
	void Update()
	{
		if (App.isFinish) return;
		// Releases the click lock set by the button listeners.
		if (App.nowPopupObj == null && !isFaceLoading) App.isEventClickTrigger = false;

		for (int i = 0; i < STAGE_MAX - 1; i++) {
			if (dailywork[i] == App.dailywork[i]) continue;
			dailywork[i] = App.dailywork[i];
			UpdateDailyWork(i);
		}

		for (int i = 0; i < STAGE_MAX + 1; i++) {
			if (story[i] == App.cntLookedStory[i]) continue;
			story[i] = App.cntLookedStory[i];
			UpdateStory(i);
		}
	}

	void UpdateDailyWork(int i)
	{
		if (i >= dailywork.Length || i < 0) return;

		GameObject rowDailyWork = transform.FindDeep("RowDailyWork");

		Transform tf = rowDailyWork.transform.FindDeep("Image" + (i + 1)).transform;
		var btn = tf.GetComponent<Button>();
		// Adds the click listener only when the button has no persistent listeners, so refreshes
		// do not stack it on buttons set up that way; a refresh replaces the one it added before.
		if (btn.onClick.GetPersistentEventCount() == 0) {
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener(() => {
				if (!User.IsUserData("tutorial_complete")) return;
				// App.isEventClickTrigger lets only one event click through until the popup it
				// opened has closed (Update resets it).
				if (!App.isEventClickTrigger) {
					App.isEventClickTrigger = true;
					ButtonDailyWorkThum(i);
					UpdateDailyWork(i);
				}
			});
		}

		Image rctImg = rowDailyWork.transform.FindDeep("Image" + (i + 1)).GetComponent<Image>();
		if (App.dailywork[i] == 0) {
			rctImg.sprite = Resources.Load<Sprite>("Image/None");
			btn.interactable = false;
		}
		else {
			rctImg.enabled = true;
			// The daily-work icon path uses the 0-based index, so i = 0 loads icon__Father0.
			rctImg.sprite = Resources.Load<Sprite>(string.Format("Image/evo_icon/icon__Father{0}", i));
			btn.interactable = true;
		}
	}

	void UpdateStory(int i)
	{
		if (i >= story.Length || i < 0) return;
		// From here i is 1-based for object names, and the listeners call back with i - 1.
		i = i + 1;

		GameObject rowStory = transform.FindDeep("RowStory");
		var btn = rowStory.transform.FindDeep("Image" + i).GetComponent<Button>();
		if (btn.onClick.GetPersistentEventCount() == 0) {
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener(() => {
				if (!User.IsUserData("tutorial_complete")) return;
				if (!App.isEventClickTrigger) {
					App.isEventClickTrigger = true;
					ButtonStoryThum(i);
					UpdateStory(i - 1);
				}
			});
		}
		Image rctImg = transform.FindDeep("RowStory").transform.FindDeep("Image" + i).GetComponent<Image>();
		if (App.cntLookedStory[i - 1] == 0) {
			rctImg.sprite = Resources.Load<Sprite>("Image/None");
			btn.interactable = false;
		}
		else {
			rctImg.enabled = true;
			// For example, i = 3 reads cntLookedStory[2] and loads story_02.
			rctImg.sprite = Resources.Load<Sprite>(string.Format("Image/story_icon/story_{0:D2}", i - 1));
			btn.interactable = true;
		}

		GameObject rowSubStory = transform.FindDeep("RowSubStory");
		GameObject subStoryObj = rowSubStory.transform.FindDeep("Image" + i);
		// Sub-story objects may be absent for an index, and then only the story icon is updated.
		if (subStoryObj != null) {
			var btn2 = rowSubStory.transform.FindDeep("Image" + i).GetComponent<Button>();
			if (btn2.onClick.GetPersistentEventCount() == 0) {
				btn2.onClick.RemoveAllListeners();
				btn2.onClick.AddListener(() => {
					if (!User.IsUserData("tutorial_complete")) return;
					if (!App.isEventClickTrigger) {
						App.isEventClickTrigger = true;
						ButtonSubStoryThum(i);
						UpdateStory(i - 1);
					}
				});
			}
			Image rctSubImg = transform.FindDeep("RowSubStory").transform.FindDeep("Image" + i).GetComponent<Image>();
			if (App.cntLookedStory[i - 1] == 0) {
				rctSubImg.sprite = Resources.Load<Sprite>("Image/None");
				btn2.interactable = false;
			}
			else {
				rctSubImg.enabled = true;
				rctSubImg.sprite = Resources.Load<Sprite>(string.Format("Image/substory_icon/story_{0:D2}", i - 1));
				btn2.interactable = true;
			}
		}
	}

	IEnumerator EvoShare(int fileID, Action<int> callback)
	{
		// Keeps Update from releasing the click lock while the download runs.
		isFaceLoading = true;
		using (WWW www = new WWW(Server.APP_ROOT + "/screenshot/face/icon__Father" + (fileID) + ".png")) {
			yield return www;
			isFaceLoading = false;
			// On an error the callback never runs. The lock is then released on a later frame once
			// no popup is open.
			if (www.error != null) {
				yield break;
			}

			// Writes over the same src.png on every successful download.
			File.WriteAllBytes(Application.persistentDataPath + "/Img/src.png", www.bytes);

			callback(fileID);
		}
	}

	public void ButtonDailyWorkThum(int id)
	{
		if (id < 0) return;

		App.isAnnotation[(int)ANNOTATION_COLUMN.DAILYWORK][id] = false;

		StartCoroutine(EvoShare(id, (int evoRes) => {
			// The popup key is 1-based, so id 0 gives dailywork_1.
			Util.CreateSimplePop("dailywork_" + (evoRes + 1));
		}));

	}

	public void ButtonStoryThum(int id)
	{
		// The id is 1-based, and its annotation and story slot are at id - 1.
		if (id < 1) return;

		App.isAnnotation[(int)ANNOTATION_COLUMN.STORY][id - 1] = false;
		StoryController.instance.StoryInit(id);
		CameraUtility.instance.SceneTrans("StoryModeScene");
	}

	public void ButtonSubStoryThum(int id)
	{
		if (id < 1) return;

		App.selectStoryID = id - 1;
		App.isAnnotation[(int)ANNOTATION_COLUMN.STORY][id - 1] = false;
		Util.CreateGameObject("Prefab/SubStoryMemoirsPopup", "SubStoryMemoirsPopup");
	}

	public void EditProd(string str)
	{
		// decimal.TryParse writes App.prod directly, which sets it to 0 on unparsable input.
		decimal.TryParse(str, out App.prod);
	}

	public void ToggleDebugMode(bool isdebug)
	{
		App.isDebug = isdebug;
	}

	public void ToggleEnemyEntry(bool isdebug)
	{
		// True resets the enemy appearance check counter, and false removes the current enemy.
		if (isdebug) App.enemyAppearCheckCnt = 0;
		else App.isEnemyExist = false;
	}

	public void ToglleHostSerif(bool isdebug)
	{
		// Sets the value only when toggled on. Turning the toggle off changes nothing.
		if (isdebug) App.animRand = 2;
	}
}
