/*
 * Loads the popup background sprite for the selected character once at Start; the path number is
 * the ID plus one, zero-padded, so ID 0 loads popup_item_01.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

/// <summary>
/// ドラゴン選択ポップアップの背景画像を制御するクラス
/// </summary>
public class CharaPopupBG : MonoBehaviour
{
	private SpriteRenderer sr;

	private void Start ()
	{
		sr = GetComponent<SpriteRenderer> ();
		sr.sprite = Resources.Load<Sprite> (
			string.Format (
				"Image/item/popup_item_{0:D2}",
				App.selectPopupCharaID + 1
			)
		);
	}
}
