/*
 * Each frame, writes App.tapGage as three zero-padded digits to the TextMesh on the object named
 * text. The 個 suffix is added when isShowUnit is set, and the text is coloured red when the value
 * equals App.tapGageMax.
 */
using UnityEngine;
using VelriNex;

/// <summary>
/// タップ計測クラス
/// </summary>
public class TapStatus : MonoBehaviour
{
	private TextMesh tm;
	private SpriteRenderer sr;
	public bool isShowUnit = false;

	private void Start ()
	{
		GameObject serif = transform.FindDeep ("serif").gameObject;
		GameObject text = transform.FindDeep ("text").gameObject;
		tm = text.GetComponent<TextMesh> ();
	}

	private void Update ()
	{
		if (isShowUnit) {
			if (App.tapGage == App.tapGageMax) {
				tm.text = string.Format ("<color=#FF0000>{0:D3}個</color>", App.tapGage);
			} else {
				tm.text = string.Format ("{0:D3}個", App.tapGage);
			}
		} else {
			// A value of 7 shows as 007.
			tm.text = string.Format ("{0:D3}", App.tapGage);
		}
	}
}
