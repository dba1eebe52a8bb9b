/*
 * Sets its Text once at Start, using the tutorial variant of the boost popup message until the
 * tutorial_complete flag exists, passed through App.Rep.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

/// <summary>
/// 効果ポップアップのテキストを制御するクラス
/// </summary>
public class BoostPopupTextOnTutorial : MonoBehaviour
{
	private Text uitext;

	private void Start ()
	{
		uitext = GetComponent<Text> ();
		if (User.IsUserData("tutorial_complete")) {
			uitext.text = App.Rep(App.GetLang("boost_popup_text"));
		} else {
			uitext.text = App.Rep(App.GetLang("boost_popup_text_for_tutorial"));
		}
	}
}
