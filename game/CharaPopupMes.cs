/*
 * Fills four popup texts once at Start from the App.chara row of the selected ID. The level is
 * shown as the current count over the cap in column 6, followed by the money rate, the name from
 * column 7 and the description from column 8.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using VelriNex;

/// <summary>
/// ドラゴン選択ポップアップの説明文を制御するクラス.
/// </summary>
public class CharaPopupMes : MonoBehaviour
{
	private Text textLv;
	private Text textMoney;
	private Text textName;
	private Text textDesc;

	private void Start ()
	{
		// The level text goes to the child named Name and the money text to the child named Desc.
		textLv = transform.FindChild ("Name").GetComponent<Text> ();
		textMoney = transform.FindChild ("Desc").GetComponent<Text> ();
		textName = transform.FindChild ("text_name").GetComponent<Text> ();
		textDesc = transform.FindChild ("text_desc").GetComponent<Text> ();
		
		// 各情報
		int id = App.selectPopupCharaID;
		int num = App.charaNum [App.selectPopupCharaID];
		decimal val = 0m;
		int levelMax = 0;
		string spec = string.Empty;
		string desc = string.Empty;
		
		int.TryParse (App.chara [id] [6], out levelMax);
		// ID 0 shows App.touchPower and every other ID shows its App.charaSpeed entry; the value
		// is the only element of the array passed to App.Rep with the template.
		if (id == 0)
		{
			val = App.touchPower;
		}
		else
		{
			val = App.charaSpeed [id];
		}
		spec = App.chara [id] [7];
		desc = App.chara [id] [8];
		
		// テキストを表示
		StringBuilder sb = new StringBuilder ();
		sb.AppendLine ("<color=#FF4C98>レベル</color>");
		sb.AppendLine (string.Empty + num + "/" + levelMax);
		textLv.text = sb.ToString ();
		
		sb = new StringBuilder ();
		sb.AppendLine ("<color=#DCDC78>落とすお金</color>");
		sb.AppendLine (
			App.Rep (
				"￥%0%/秒",
				new decimal[] {
					val
				}
			)
		);
		textMoney.text = sb.ToString ();
		
		sb = new StringBuilder ();
		sb.AppendLine (spec);
		textName.text = sb.ToString ();
		
		sb = new StringBuilder ();
		sb.AppendLine (App.Rep (desc));
		textDesc.text = sb.ToString ();

	}
}
