/*
 * Buys the boost whose ID is set in the inspector. Start locks boosts 2, 3 and 4 until the
 * tutorial_complete flag exists. A single click reads the price from the App.item row and passes
 * the row and price to InputManager's CostCheck coroutine. Its callback destroys the current popup
 * on success, or plays the SimplePopup failure animation on failure.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VelriNex;

/// <summary>
/// 効果を買うボタンを制御するコンポーネント
/// </summary>
public class BoostBuyButton : MonoBehaviour, IPointerClickHandler
{
	/// <summary>
	/// 自身のブーストIDを指定
	/// </summary>
	[SerializeField]
	public int boostID;

	Button uibutton = null;

	private void Start ()
	{
		if (uibutton == null)
		{
			uibutton = GetComponent<Button> ();
		}

		// Before the tutorial ends, only IDs 2–4 are disabled; the other buttons keep whatever
		// interactable state they already have.
		if (!User.IsUserData ("tutorial_complete"))
		{
			if (boostID == 2 ||
				boostID == 3 ||
				boostID == 4)
			{
				uibutton.interactable = false;
			}
		}
		else
		{
			uibutton.interactable = true;
		}
	}

	/// <summary>
	/// クリックされた時の処理
	/// </summary>
	/// <param name="eventdata">Eventdata.</param>
	public void OnPointerClick (PointerEventData eventdata)
	{
		if (App.prodBoostSpeed > 1m)
		{
			// 商品生産速度ブースト中は購入できなくする
			return;
		}

		// The item row's COST column is read as the price.
		string[] list = App.item[this.boostID];
		// During the tutorial the price stays 0 for IDs other than 2–4. After the tutorial, a COST
		// cell that fails to parse also leaves it at 0.
		decimal prc = 0m;
		// チュートリアルかそうでないか
		if (!User.IsUserData ("tutorial_complete"))
		{
			if (boostID == 2 ||
				boostID == 3 ||
				boostID == 4)
			{
				GameObject.Find ("SimplePopup").SendMessage ("NotBuyAnim");
				Debug.Log ("購入できませんでした.");
				return;
			}
		}
		else
		{
			decimal.TryParse (list [(int)ITEM_CSV.COST], out prc);
		}


		// ブースト買う関係
		if (eventdata.clickCount == 1)
		{
			// Only a click with clickCount 1 starts a purchase, so the second click of a double
			// click does not buy again.
			StartCoroutine (InputManager.instance.CostCheck (
				list, prc, 10, delegate(bool res)
				{
					if (res)
					{
						GameObject.Destroy (App.nowPopupObj);
					}
					else
					{
						// 買えなかった場合失敗アニメを表示する
						GameObject.Find ("SimplePopup").SendMessage ("NotBuyAnim");
						Debug.Log ("購入できませんでした.");
					}
				}
			));
		}
	}
}
