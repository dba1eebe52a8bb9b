/*
 * Starts a screen capture through CaptureScreenShotManager on a single click. Clicks are ignored
 * while a popup or window is open or the enable_sns_boost flag is missing. The button stays
 * non-interactable while App.socialSpreadTimer is positive.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VelriNex;

/// <summary>
/// 画面キャプチャを送るボタンを制御するコンポーネント
/// </summary>
public class CaptureTweet : MonoBehaviour, IPointerClickHandler
{
	
	Button uibutton;

	private void Start ()
	{
		uibutton = GetComponent<Button> ();
	}

	public void OnPointerClick (PointerEventData eventData)
	{
		if (App.nowPopupObj != null)
		{
			return;
		}
		else if (App.nowWindowObj != null)
		{
			return;
		}
		
		// フラグが有効でなければ実行不可
		if (!User.IsUserData("enable_sns_boost"))
			return;

		if (App.socialSpreadTimer <= 0f && eventData.clickCount == 1)
		{
			CaptureScreenShotManager.instance.CaptureScreenShot ();
		}
	}

	private void Update ()
	{
		if (App.socialSpreadTimer > 0f)
		{
			uibutton.interactable = false;
		}
		else
		{
			uibutton.interactable = true;
		}
	}
}
