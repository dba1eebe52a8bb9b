/*
 * Shows the remaining boost time from App.boostTimer each frame. The layout row grows to a minimum
 * height of 60 while the timer is positive and collapses to 0 with empty text otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

/// <summary>
/// ブースト時間表示用クラス
/// </summary>
public class BoostTime : MonoBehaviour
{
	
	private LayoutElement uilayout = null;
	/// <summary>
	/// ブーストテキスト用.
	/// </summary>
	private Text uitext = null;

	private void Start ()
	{
		uilayout = GetComponent<LayoutElement> ();
		uitext = transform.FindDeep ("text_boosttime").GetComponent<Text> ();
		uilayout.minHeight = 0;
		uitext.text = string.Empty;
	}

	private void Update ()
	{
		if (App.boostTimer > 0.0f)
		{
			uilayout.minHeight = 60;
			// Seconds are split into mm:ss by truncation: 125.7 gives min 2 and sec 125 - 120 = 5,
			// shown as 02:05.
			int min = (int)(App.boostTimer / 60f);
			int sec = (int)App.boostTimer - min * 60;
			uitext.text = string.Format ("ブースト残り時間{0:D2}:{1:D2}!!", min, sec);
		}
		else {
			uilayout.minHeight = 0;
			uitext.text = string.Empty;
		}
	}
}
