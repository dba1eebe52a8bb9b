/*
 * Shows or hides the buy button for the character selected in the popup. It checks App.charaNum
 * for that ID every frame and refreshes the sprite, colour and collider only when the value
 * differs from the cached num.
 */
using UnityEngine;
using VelriNex;

public class CharaButtonBuy : MonoBehaviour
{
	/// <summary>
	/// 描画に使用するSpriteRendererコンポーネント.
	/// </summary>
	private SpriteRenderer sr;
	/// <summary>
	/// クリック判定用.
	/// </summary>
	private BoxCollider2D bc;

	private int num;

	// Use this for initialization
	private void Start ()
	{
		sr = GetComponent<SpriteRenderer> ();
		bc = GetComponent<BoxCollider2D> ();
		num = App.charaNum [App.selectPopupCharaID];
		UpdateBuyButton ();
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if (num == App.charaNum [App.selectPopupCharaID])
		{
			return;
		}
		num = App.charaNum [App.selectPopupCharaID];
		UpdateBuyButton ();
	}

	private void UpdateBuyButton ()
	{
		if (App.charaNum [App.selectPopupCharaID] == -1)
		{
			// 非表示
			sr.sprite = Resources.Load<Sprite> ("Image/UI/bt_buy");
			// A count of -1 hides the button by making it fully transparent and turning its
			// collider off, so it cannot be clicked.
			sr.color = new Color (0f, 0f, 0f, 0f);
			bc.enabled = false;
		}
		else
		{
			// 表示
			sr.sprite = Resources.Load<Sprite> ("Image/UI/bt_buy");
			sr.color = new Color (1f, 1f, 1f, 1f);
			bc.enabled = true;
		}
	}
}
