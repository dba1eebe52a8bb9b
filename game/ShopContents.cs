/*
 * Sets up the shop buttons once at Start. It looks up each named button, then shows the review and
 * free buttons only when the server bind "admode" equals "1". It fills the four enemy-log buttons
 * from rows of App.enemyLog, taking the text from its columns and the icon from column 0.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using VelriNex;

public class ShopContents : MonoBehaviour
{
	Dictionary<string, GameObject> objDic;
	Dictionary<string, Button> buttonDic;

	/// <summary>
	/// Parallel to keys. The enemy-log buttons map to App.enemyLog rows 0 to 3 through ids[i] - 1,
	/// and the zeros are never used as an index.
	/// </summary>
	int[] ids = new int[9] { 0,0,0,0,0, 1,2,3,4 };
	string[] keys = new string[] { "bt_review", "bt_share", "bt_free", "bt_destroy_enemy", "bt_boost", "bt_enemy_log_1", "bt_enemy_log_2", "bt_enemy_log_3", "bt_enemy_log_4" };

	// Use this for initialization
	void Start()
	{
		objDic = new Dictionary<string, GameObject>();
		buttonDic = new Dictionary<string, Button>();

		for (var i = 0; i < keys.Length; i++) {
			objDic.Add(keys[i], transform.FindDeep(keys[i]));
			// A missing button is still added to objDic with a null value, and the rest of its
			// setup is skipped.
			if (objDic[keys[i]] == null) continue;

			buttonDic.Add(keys[i], objDic[keys[i]].GetComponent<Button>());

			Image btnImage = objDic[keys[i]].GetComponent<Image>();
			Text btnText = objDic[keys[i]].FindDeep("Text").GetComponent<Text>();

			if (keys[i] == "bt_review") {
				if (Server.GetBind("admode") == "1") {
					buttonDic[keys[i]].interactable = true;
				}
				else {
					btnImage.sprite = null;
					btnText.text = string.Empty;
					buttonDic[keys[i]].interactable = false;
				}
			}
			else if (keys[i] == "bt_free") {
				if (Server.GetBind("admode") == "1") {
					buttonDic[keys[i]].interactable = true;
				}
				else {
					btnImage.sprite = null;
					btnText.text = string.Empty;
					buttonDic[keys[i]].interactable = false;
				}
			}
			else if (keys[i].IndexOf("bt_enemy_log") >= 0) {
				int num;
				bool isSuccess;
				// Column 0 must parse as an integer, or the button is blanked and disabled.
				isSuccess = int.TryParse(App.enemyLog[ids[i] - 1, 0], out num);
				if(!isSuccess){
					btnText.text = string.Empty;
					btnImage.enabled = false;
					btnImage.sprite = null;
					buttonDic[keys[i]].interactable = false;
				}
				else {
					decimal percentage = 0M;
					// Column 2 is a percentage, and on a failed parse it stays 0.
					decimal.TryParse(App.enemyLog[ids[i] - 1, 2], out percentage);
					if (percentage == 0) {
						if (!App.isEnemyExist) {
							// With no enemy present and a zero percentage, "被害なし" is shown under
							// column 3 instead of whatever column 1 holds.
							if (App.enemyLog[ids[i] - 1, 1] != "被害なし") {
								btnText.text = App.enemyLog[ids[i] - 1, 3] + System.Environment.NewLine + "被害なし";
							}
							else {
								btnText.text = App.enemyLog[ids[i] - 1, 3] + System.Environment.NewLine + App.enemyLog[ids[i] - 1, 1];
							}
						}
						else {
							btnText.text = App.enemyLog[ids[i] - 1, 3] + System.Environment.NewLine + App.enemyLog[ids[i] - 1, 1];
						}
					}
					else {
						btnText.text = App.enemyLog[ids[i] - 1, 3] + System.Environment.NewLine + App.Rep("%0%", new[] { percentage });
					}
					btnImage.enabled = true;
					// The icon number is column 0 plus one, so "2" loads icon_enemy_3.
					btnImage.sprite = Resources.Load<Sprite>(string.Format("Image/enemy/icon_enemy_{0}", num + 1));
					buttonDic[keys[i]].interactable = true;
				}
			}
		}
	}
}
