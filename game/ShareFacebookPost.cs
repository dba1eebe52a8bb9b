/*
 * On a click, records in App.postboostMode whether the share came from the SharePopup (2) or from
 * elsewhere (1). It then posts the bound share text and URL to Facebook once "tutorial_complete"
 * exists, and calls OnNonLimitShare before that.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using VelriNex;

public class ShareFacebookPost : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        // Only a single click shares; the second click of a double click has clickCount 2.
        if (eventData.clickCount == 1) {
            if (App.nowPopupObj != null && App.nowPopupObj.name == "SharePopup") {
                App.postboostMode = 2;
            } else {
                App.postboostMode = 1;
            }

            if (User.IsUserData("tutorial_complete")) {
                SNSManager.instance.PostToFacebook(App.Rep(Server.GetBind("share_text")), Server.GetBind("share_url"), "");
            } else {
                SNSManager.instance.OnNonLimitShare();
            }
        }
    }
}
