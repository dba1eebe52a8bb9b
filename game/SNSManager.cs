/*
 * Sends share posts on Android to a chooser, Facebook, Twitter or LINE, then runs the share reward
 * flow as if the post succeeded. The Post and Share methods launch the external app, and right
 * after that the matching OnPost callback runs with "OK". That callback asks the server share
 * limit, and on approval ShareProcess starts delayed reward coroutines chosen by App.postboostMode
 * and App.isPostBoost. ShareDataInit clears App.isPostBoost only after that decision, so a set
 * flag lasts for one share outcome. A single instance persists across scenes, and the Android
 * activity handle is kept in static fields after first use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using VelriNex;

public class SNSManager : MonoBehaviour
{

    /// <summary>
    /// Set by the first Awake; ActionSend calls the OnPost callbacks through it.
    /// </summary>
    public static SNSManager instance = null;
    /// <summary>
    /// Filled on the first ActionSend and reused for every later send: clazz holds the UnityPlayer
    /// class and activity its current activity.
    /// </summary>
    private static AndroidJavaObject clazz;
    private static AndroidJavaObject activity;

    public void Share(string text, string url, string imagePath="")
    {
        share(text, url, imagePath);
    }
    public void PostToFacebook(string text, string url, string imagePath="")
    {
		onPostToFacebook(text, url, imagePath);
    }
    public void PostToTwitter(string text, string url, string imagePath="")
    {
		onPostToTwitter(text, url, imagePath);
    }
    public void PostToLINE(string text, string url, string imagePath="")
    {
		onPostToLINE(text, url, imagePath);
    }
    /// <summary>
    /// Grants the reward without the server limit check. ShareProcess must run before
    /// ShareDataInit, because it reads App.isPostBoost, which ShareDataInit clears.
    /// </summary>
    public void OnNonLimitShare()
    {
        ShareProcess();
        ShareDataInit();
    }
    /// <summary>
    /// On "OK", the server limit call decides whether the reward is granted. ShareDataInit runs
    /// in its callback, after the reward, and at once for any other status.
    /// </summary>
    public void OnPostFacebook(string status)
    {
        Debug.Log("OnPostFacebook OK");
        if (status == "OK")
        {
            StartCoroutine(ServerManager.instance.limitCallShare((bool resLimitCallShare) => 
            {
                if (resLimitCallShare)
                {
                    ShareProcess();
                }
                ShareDataInit();
            }));

        }
        else if(status == "Cancel")
        {
            Debug.Log("OnPostFacebook Cancel");
        }
        else
        {
            Debug.Log("OnPostFacebook NotFound");
        }
        if (status != "OK") ShareDataInit();
    }
    public void OnPostTwitter(string status)
    {
        Debug.Log("OnPostTwitter OK");
        if (status == "OK")
        {
            // App.isPostBoost stays set until this callback, so ShareProcess reads the value held
            // when the post was made; a false limit result skips the reward but still clears the
            // flag.
            StartCoroutine(ServerManager.instance.limitCallShare((bool resLimitCallShare) =>
            {
                if (resLimitCallShare)
                {
                    ShareProcess();
                }
                ShareDataInit();
            }));
        }
        else if (status == "Cancel")
        {
            Debug.Log("OnPostTwitter Cancel");
        }
        else
        {
            Debug.Log("OnPostTwitter NotFound");
        }
        if (status != "OK") ShareDataInit();
    }
    public void OnPostLINE(string status)
    {
        Debug.Log("OnPostLINE OK");
        if (status == "OK")
        {
            StartCoroutine(ServerManager.instance.limitCallShare((bool resLimitCallShare) =>
            {
                if (resLimitCallShare)
                {
                    ShareProcess();
                }
                ShareDataInit();
            }));
            
        }
        else if (status == "Cancel")
        {
            Debug.Log("OnPostLINE Cancel");
        }
        else
        {
            Debug.Log("OnPostLINE NotFound");
        }
        if (status != "OK") ShareDataInit();
    }
    private void ShareDataInit()
    {
        App.isPostBoost = false;
    }
    private void ShareProcess()
    {
        // Mode 1 queues the chip reward, mode 2 the social spread dialog, and other values
        // neither. The isPostBoost check is separate, so mode 1 with the flag set starts LateShare
        // twice.
        switch (App.postboostMode)
        {
            case 1:
                StartCoroutine(LateShare());
                break;
            case 2:
                StartCoroutine(LateSocialSpread());
                break;
        }
        if (App.isPostBoost)
        {
            StartCoroutine(LateShare());
        }
    }
    private IEnumerator LateShare()
    {
        yield return new WaitForSeconds(2f);
        // TryParse leaves chip at 0 when the shareChip binding is not an integer, and the message
        // is still shown with 0.
        int chip = 0;
        int.TryParse(Server.GetBind("shareChip"),out chip);
        DialogManager.instance.AddChip(chip, string.Format(App.GetLang("get_prod_mes"),chip));
    }
    private IEnumerator LateSocialSpread()
    {
        yield return new WaitForSeconds(1f);
        // The callback ignores res: either answer starts the spread timer at App.SocialSpreadTime
        // and closes the current popup unless it is named SimplePopup.
        DialogManager.instance.ShowSubmitDialog("SNSブースト開始!",(bool res)=>{
            App.socialSpreadTimer = App.SocialSpreadTime;
            if (App.nowPopupObj != null)
            {
                if (App.nowPopupObj.name != "SimplePopup")
                {
                    GameObject.Destroy(App.nowPopupObj);
                }
            }
        });
    }
    void Awake()   
    {
        // A second manager, such as one in a reloaded scene, destroys itself so instance keeps the
        // persisted one.
        if( instance != null )
        {
            Destroy( this.gameObject );
            return;
        }
        instance = this;
        DontDestroyOnLoad( this.gameObject );
    }

    void share(string text, string url, string imagePath)
    {
		// A null package leaves the chooser open to any app, so the reward flow is started here
		// through the Facebook callback; ActionSend calls back only for the Facebook and Twitter
		// packages.
		ActionSend (text, url, imagePath, null);
		OnPostFacebook ("OK");
    }

	void onPostToFacebook(string text, string url, string imagePath)
    {
		// The image path is dropped, so a Facebook post carries only text and URL.
		ActionSend (text, url, string.Empty, "com.facebook.katana");
    }

	void onPostToTwitter(string text, string url, string imagePath)
    {
		ActionSend (text, url, imagePath, "com.twitter.android");
    }

	void onPostToLINE(string text, string url, string imagePath)
    {
        if (string.IsNullOrEmpty (imagePath)) 
		{
			string target = "text";
			string message = text;
			if (!string.IsNullOrEmpty (url)) 
			{
				message += " - " + url;
			}
			String uri = String.Format ("line://msg/{0}/{1}", target, Uri.EscapeDataString (message));
			Application.OpenURL (uri);
		} 
		else
		{
			string target = "image";
			var message = imagePath;
			String uri = String.Format ("line://msg/{0}{1}", target, message);
			Application.OpenURL (uri);
		}
		// Runs right after OpenURL in both branches, without any result from LINE.
		OnPostLINE ("OK");
    }

	void ActionSend(string text, string url, string imagePath, string packageName)
	{
		using(AndroidJavaObject sendIntObj = new AndroidJavaObject ("android.content.Intent")) 
		{
			sendIntObj.Call<AndroidJavaObject> ("setAction", new object[]{ "android.intent.action.SEND" });
			// An image path switches the MIME type to image/png; text and URL still go in the text
			// extra.
			sendIntObj.Call<AndroidJavaObject> ("setType", new object[]{ string.IsNullOrEmpty (imagePath) == true ? "text/plain" : "image/png" });

			if (!string.IsNullOrEmpty (packageName)) 
			{
				sendIntObj.Call<AndroidJavaObject> ("setPackage", new object[]{ packageName });
			}

			if (!string.IsNullOrEmpty (url)) 
			{
				// The URL is joined with a tab, e.g. "Hi" and "u" become "Hi\tu".
				text = text + "\t" + url;
			}
			if (!string.IsNullOrEmpty (text)) 
			{
				sendIntObj.Call<AndroidJavaObject> ("putExtra", new object[]{ "android.intent.extra.TEXT",  text});
			}

			if (!string.IsNullOrEmpty (imagePath)) 
			{
				// The image is attached as a file Uri built from the path, and the Java wrappers
				// are disposed right after.
				AndroidJavaClass uriClass = new AndroidJavaClass ("android.net.Uri");
				AndroidJavaObject fileObj = new AndroidJavaObject ("java.io.File", new object[]{imagePath});
				sendIntObj.Call<AndroidJavaObject> ("putExtra", 
					new object[]{ "android.intent.extra.STREAM", uriClass.CallStatic<AndroidJavaObject> ("fromFile", new object[]{fileObj}) });
				uriClass.Dispose ();
				fileObj.Dispose ();
			}

			// CallStatic on the Intent object calls Intent.createChooser; the empty string is the
			// chooser title.
			AndroidJavaObject chooserObj = sendIntObj.CallStatic<AndroidJavaObject> ("createChooser", new object[]{sendIntObj, string.Empty});
			chooserObj.Call<AndroidJavaObject> ("putExtra", new object[]{ "android.intent.extra.EXTRA_INITIAL_INTENTS", sendIntObj });
			if (activity == null) 
			{
				if (clazz == null) 
				{
					clazz = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				}
				activity = clazz.GetStatic<AndroidJavaObject> ("currentActivity");
			}
			// startActivity returns once the chooser is launched, so the callbacks below run
			// before the user has picked an app or posted.
			activity.Call ("startActivity", new object[]{chooserObj});
			chooserObj.Dispose ();

			// Only the Facebook and Twitter packages report back here; Share and LINE call their
			// callbacks themselves.
			if (packageName == "com.facebook.katana") 
			{
					instance.OnPostFacebook ("OK");
			}
			if (packageName == "com.twitter.android") 
			{
					instance.OnPostTwitter ("OK");

			}

		}
	}
}
