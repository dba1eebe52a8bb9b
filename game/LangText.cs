/*
 * Fills a Text or TextMesh on the same object with the string for GetLangKey, taken from
 * App.GetLang and passed through App.Rep.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

/// <summary>
/// 言語テキストを制御するクラス
/// </summary>
public class LangText : MonoBehaviour
{
	private Text uitext;
	private TextMesh tm;

	/// <summary>
	/// 取得する言語キー
	/// </summary>
	[SerializeField]
	private string GetLangKey = string.Empty;

	private void Init ()
	{
		// Each component's text is set only the first time the component is found; a missing
		// component is looked up again every frame.
		if (this.uitext == null)
		{
			this.uitext = GetComponent<Text> ();
			if (this.uitext != null)
				this.uitext.text = App.Rep (App.GetLang (this.GetLangKey));
		}
		if (this.tm == null)
		{
			this.tm = GetComponent<TextMesh> ();
			if (this.tm != null)
				this.tm.text = App.Rep (App.GetLang (this.GetLangKey));
		}
	}

	private void Update ()
	{
		Init ();
	}
}
