/*
 * Keeps one copy alive across scenes. CaptureScreenShot makes sure the Img folder exists, removes
 * the previous src.png, asks ScreenShotCamera to capture, and one second later opens the share
 * popup.
 */
using UnityEngine;
using System.IO;
using UnityEngine.Events;
using VelriNex;

public class CaptureScreenShotManager : MonoBehaviour {

    private const string temporaryScreenshotFilename = "src.png";

    public static CaptureScreenShotManager instance;

    void Start () {
        //Destroy処理
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        //Destroyする必要の無いものだけを行う
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void CaptureScreenShot() {
        Debug.Log("CaptureScreenShot ()");
        if (!Directory.Exists (Application.persistentDataPath + "/Img" )) {
            Directory.CreateDirectory (Application.persistentDataPath + "/Img" );
        }
        // File.Delete does not throw when the file is absent, so the first capture needs no
        // existence check.
        File.Delete (Application.persistentDataPath + "/Img/" + temporaryScreenshotFilename);
        ScreenShotCamera.instance.ScreenShot ();
        // Invoke calls the method by name after one second, so a rename must be matched in this
        // string.
        Invoke("ShareScreenShot", 1);

    }

    void ShareScreenShot() {
        Vector3 pos1 = UnityEngine.Camera.main.transform.position;
        // The popup is placed 320 left of and 480 above the main camera, at z -10.1.
        Vector3 pos = new Vector3( pos1.x-320, pos1.y+480, -10.1f );

        var obj = Util.CreatePopup ("Prefab/SharePopup", "SharePopup", null, false);
        if (obj == null)
        {
            return;
        }
        obj.transform.position = pos;
    }
}
