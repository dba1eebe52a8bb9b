/*
 * On a click, downloads the server screenshot for the selected story and writes it to
 * persistentDataPath/Img/src.png, creating the Img folder if it is missing. It then opens a
 * "story_after_share_" popup for the current stage at a fixed offset from the StoryModeScene
 * camera position. A failed download is only logged, so the popup still opens and any earlier
 * src.png stays in place.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

using VelriNex;

public class StoryShareButton : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        StartCoroutine(DownloadStoryShareImage());
    }

    IEnumerator DownloadStoryShareImage()
    {
        Debug.Log("path:" + Server.APP_ROOT + "/screenshot/story/story" + App.selectStoryID + ".png");
        // selectStoryID 3 requests APP_ROOT + "/screenshot/story/story3.png".
        using (WWW www = new WWW(Server.APP_ROOT + "/screenshot/story/story" + App.selectStoryID + ".png")) {
            yield return www;

            if (www.error == null) {
                // 必要ディレクトリ作成
                if (!System.IO.Directory.Exists(Application.persistentDataPath + "/Img")) {
                    System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/Img");
                }

                System.IO.File.WriteAllBytes(Application.persistentDataPath + "/Img/src.png", www.bytes);
            } else {
                Debug.Log(www.error);
            }
        }

        GameObject obj = Util.CreateSimplePop("story_after_share_" + App.stage);
        Vector3 pos = obj.transform.position;
        Vector3 camPos = CameraUtility.instance.scenePos["StoryModeScene"];
        obj.transform.position = new Vector3(camPos.x - 320f, camPos.y + 480f, pos.z);

        // The button is destroyed only at the end, because the coroutine runs on it and would stop
        // if it were destroyed sooner.
        Destroy(gameObject);
    }
}
