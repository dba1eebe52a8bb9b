/*
 * Shows App.prod as a yen amount, red while an enemy exists and black otherwise. Both values are
 * copied into fields, so the text and colour are rewritten only when they change.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

/// <summary>
/// カウンター制御クラス
/// </summary>
public class ProdCounter : MonoBehaviour
{

	/// <summary>
	/// 現在保持しているベース額
	/// </summary>
	private decimal prod;
	private bool isEnemyEntry;

	private Text uitext;

	/// <summary>
	/// 初期化
	/// </summary>
	private void Start ()
	{
		this.prod = App.prod;
		this.isEnemyEntry = App.isEnemyExist;
		uitext = GetComponent<Text> ();
		UpdateProdCounter ();
		UpdateProdColor ();
	}

	/// <summary>
	/// ゲームループ
	/// </summary>
	private void Update ()
	{
		// 現在の額面になるように表示する 
		if (this.prod != App.prod)
		{
			this.prod = App.prod;
			UpdateProdCounter ();
		}
	
		// 表示色フラグが変更されている場合は、カラーを変更するように
		if (this.isEnemyEntry != App.isEnemyExist)
		{
			this.isEnemyEntry = App.isEnemyExist;
			UpdateProdColor ();
		}
	}

	/// <summary>
	/// UI更新
	/// </summary>
	private void UpdateProdCounter ()
	{
		// The int cast truncates, so 1234.9 shows as ￥1234.
		this.uitext.text = "￥" + (int)this.prod;
	}

	/// <summary>
	/// 色更新
	/// </summary>
	private void UpdateProdColor ()
	{
		// Start calls this once, and afterwards it runs only when App.isEnemyExist flips.
		if (this.isEnemyEntry)
		{
			this.uitext.color = new Color (1, 0, 0, 1);
		}
		else
		{
			this.uitext.color = new Color (0, 0, 0, 1);
		}
	}
}
