/*
 * Toggles which background variant the selected memory shows. Update chooses the button sprite
 * from App.omoide and App.isDestroyedBGChange. A click flips that flag, but only for an entry
 * whose status is above 0.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;
using UnityEngine.EventSystems;

public class OmoideButton : MonoBehaviour, IPointerClickHandler
{
	Image uiimage;
	Sprite[] sprites;

	/// <summary>
	/// Update calls this every frame, and it loads sprites and caches the Image only on first use.
	/// </summary>
	void Init()
	{
		// スプライト画像は場面に関わらず使い回す為、いったんリソースから読んでしっかりメモリ内に保持する
		if (sprites == null) {
			sprites = new Sprite[2];
			sprites[0] = Resources.Load<Sprite>("Image/UI/bt_fuck");
			sprites[1] = Resources.Load<Sprite>("Image/UI/bt_fucking");
		}

		if (uiimage == null) {
			uiimage = GetComponent<Image>();
			uiimage.sprite = sprites[0];
		}
	}

	void Update()
	{
		Init();

		// App.selectOmoideID is 1-based, so ID 1 reads element 0.
		int status = App.omoide[App.selectOmoideID - 1];

		if (status == 0) {
			// A status of 0 also clears the flag.
			App.isDestroyedBGChange = false;
			uiimage.sprite = sprites[0];
		}
		else if (status == 1 && !App.isDestroyedBGChange) {
			uiimage.sprite = sprites[1];
		}
		else if (status == 1 && App.isDestroyedBGChange) {
			uiimage.sprite = sprites[0];
		}
	}

	// Clickした時
	public void OnPointerClick(PointerEventData eventData)
	{
		Debug.Log("selectOmoideID:" + App.selectOmoideID);
		if (App.omoide[App.selectOmoideID - 1] <= 0) return;

		App.isDestroyedBGChange = App.isDestroyedBGChange ? false : true;
	}
}
