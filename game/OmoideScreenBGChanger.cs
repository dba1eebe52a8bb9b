using UnityEngine;
using UnityEngine.UI;
using VelriNex;

/// <summary>
/// Shows the selected memory event image, "_0" normally and "_1" while App.isDestroyedBGChange is
/// set.
/// </summary>
public class OmoideScreenBGChanger : MonoBehaviour
{
	Image uiimage;
	bool isChange = false;
	int popupID = 0;

	// Use this for initialization
	void Start()
	{
		uiimage = GetComponent<Image>();
		// Opens on the current stage's event and always starts on the "_0" image.
		App.selectOmoideID = App.stage;
		App.isDestroyedBGChange = false;

		uiimage.sprite = Resources.Load<Sprite>(string.Format("Image/event_image/event_image_{0:D2}_0", App.selectOmoideID));
		}

	// Update is called once per frame
	void Update()
	{
		// popupID starts at 0, so the first Update reloads the image once even though Start
		// already set it.
		if(popupID != App.selectOmoideID){
			uiimage.sprite = Resources.Load<Sprite>(string.Format("Image/event_image/event_image_{0:D2}_{1}", App.selectOmoideID, isChange ? 1 : 0));
			popupID = App.selectOmoideID;
		}

		// Changing the selected event reloads the variant that isChange holds; a flip of the flag
		// then loads the other one.
		if(isChange != App.isDestroyedBGChange){
			if (isChange == false && App.isDestroyedBGChange == true) {
				uiimage.sprite = Resources.Load<Sprite>(string.Format("Image/event_image/event_image_{0:D2}_1", App.selectOmoideID));
			}
			else {
				uiimage.sprite = Resources.Load<Sprite>(string.Format("Image/event_image/event_image_{0:D2}_0", App.selectOmoideID));
			}
			isChange = App.isDestroyedBGChange;
		}
	}
}
