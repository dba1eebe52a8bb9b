/*
 * Works like the Facebook share: it sets App.postboostMode to 2 from the SharePopup or 1
 * elsewhere. Once "tutorial_complete" exists it tweets the bound text and URL with
 * persistentDataPath/Img/src.png attached, the file StoryShareButton writes. Before that it calls
 * OnNonLimitShare.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using VelriNex;

public class ShareTweet : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.clickCount == 1) {
            if (App.nowPopupObj != null && App.nowPopupObj.name == "SharePopup") {
                App.postboostMode = 2;
            } else {
                App.postboostMode = 1;
            }

            if (User.IsUserData("tutorial_complete")) {
                SNSManager.instance.PostToTwitter(App.Rep(Server.GetBind("share_text")), Server.GetBind("share_url"), Application.persistentDataPath + "/Img/src.png");
            } else {
                SNSManager.instance.OnNonLimitShare();
            }
        }
    }
}
