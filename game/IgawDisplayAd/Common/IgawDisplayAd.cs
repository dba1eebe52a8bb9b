/*
 * Puts an Android banner ad on screen for Unity scripts. A Banner builds a BannerPlugin, which
 * creates the Java banner object with the current activity and a BannerEventCallbackListener
 * proxy. Control calls then go from Banner to BannerPlugin to Java by method name. Results come
 * back the other way: Java calls the proxy, the proxy forwards to the Banner through
 * IEventCallbackListener, and the Banner raises its C# events, packing failures into an
 * ErrorResult. Every path goes through the Java bridge, so none of it works off Android.
 */
using System;
using UnityEngine;

namespace IgawDisplayAd.Common {
	/// <summary>
	/// Event payload for a failed ad load; Banner fills both properties from the values the Java
	/// side reports.
	/// </summary>
	public class ErrorResult : System.EventArgs {
		public ErrorResult() {
		}

		public string errorMessage {
			get;
			set;
		}
		
		public int errorCode {
			get;
			set;
		}

	}
}

namespace IgawDisplayAd.Banner {
    public class Banner : IgawDisplayAd.Common.IEventCallbackListener {
        private BannerPlugin bannerPlugin;

		private String spotKey;
        private int gravity;
		

		/// <summary>
		/// Passed unchanged to the Java create call as its gravity argument.
		/// </summary>
		public static int GRAVITY_TOP = 0, GRAVITY_BOTTOM = 1; 
		

		/// <summary>
		/// Both events start with an empty handler, so raising them works when nothing has
		/// subscribed.
		/// </summary>
		public event EventHandler < EventArgs > OnBannerAdReceiveSuccess = delegate { };
		public event EventHandler < IgawDisplayAd.Common.ErrorResult > OnBannerAdReceiveFailed = delegate { };


		/// <summary>
		/// The banner view is created here, before any start call. The spot key is kept because
		/// every later control call sends it again.
		/// </summary>
		public Banner(string spotKey, int gravity)
		{
		    this.spotKey = spotKey;
		    this.gravity = gravity;

		    bannerPlugin = new BannerPlugin(this);

		    bannerPlugin.createBannerView(spotKey, gravity);
		}

		void IgawDisplayAd.Common.IEventCallbackListener.AdLoadSuccess() {
            Debug.Log("BannerView.AdLoadSuccess()");
			
			if (OnBannerAdReceiveSuccess != null) {
				OnBannerAdReceiveSuccess(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Code and message go into a new ErrorResult on each call, so subscribers see the values
		/// of this load only.
		/// </summary>
		void IgawDisplayAd.Common.IEventCallbackListener.AdLoadFailed(int errorCode, string errorMessage) {
            Debug.Log("BannerView.AdLoadFailed() : errorCode > " + errorCode + ", errorMessage > " + errorMessage);
			
			if (OnBannerAdReceiveFailed != null) {
				IgawDisplayAd.Common.ErrorResult errorResult = new IgawDisplayAd.Common.ErrorResult();
				errorResult.errorCode = errorCode;
				errorResult.errorMessage = errorMessage;
				
				OnBannerAdReceiveFailed(this, errorResult);
			}
		}

		void IgawDisplayAd.Common.IEventCallbackListener.AdClose() {
            //unity에서는 지원하지 않는 callback
		}

		public void startBannerAd() {
		    bannerPlugin.startBannerAd(spotKey);
		}

		public void pauseBannerAd() {
		    bannerPlugin.pauseBannerAd(spotKey);
		}

		public void stopBannerAd() {
		    bannerPlugin.stopBannerAd(spotKey);
		}

		public void setVisibility(bool visible) {
		    Debug.Log("BannerView visible : " + visible);
		    bannerPlugin.setVisibility(visible);
		}



    }

	class BannerEventCallbackListener : AndroidJavaProxy {

		public const string ANDROID_UNITY_COMMON_CALLBACK_CLASS_NAME = "com.igaworks.displayad.unity.IgawDisplayAdUnityCallbackListener";

		private IgawDisplayAd.Common.IEventCallbackListener listener;

		/// <summary>
		/// The base constructor binds this proxy to the Java interface named by the constant. Java
		/// calls arrive by method name, so the private methods below must keep those names and
		/// parameter types.
		/// </summary>
		internal BannerEventCallbackListener (IgawDisplayAd.Common.IEventCallbackListener listener) :base (ANDROID_UNITY_COMMON_CALLBACK_CLASS_NAME) {
			this.listener = listener;
		}



		void AdLoadSuccess() {
		    Debug.Log("BannerEventCallbackListener : AdLoadSuccess");
		    // With a null listener, the callbacks only log.
		    if (listener != null) {
			    listener.AdLoadSuccess();
		    }
		}

		void AdLoadFailed(int errorCode, string errorMessage) {
			Debug.Log("BannerEventCallbackListener : AdLoadFailed : errorCode > " + errorCode + ", errorMessage > " + errorMessage);
		    if (listener != null) {
			    listener.AdLoadFailed(errorCode, errorMessage);
		    }
		}

		/// <summary>
		/// Close is logged but not forwarded to the listener.
		/// </summary>
		void AdClose() {
		    Debug.Log("BannerEventCallbackListener : AdClose");
	    }
    }

    class BannerPlugin {

        AndroidJavaObject bannerAndroidObject;


		
		public BannerPlugin(IgawDisplayAd.Common.IEventCallbackListener listener) {
			AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			
			AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			
			
			// The arguments must match a Java constructor that takes the activity and the callback
			// interface.
			bannerAndroidObject = new AndroidJavaObject("com.igaworks.displayad.unity.IgawDisplayAdUnityBanner" , currentActivity, new BannerEventCallbackListener(listener));
		}
		
		/// <summary>
		/// Each wrapper calls the Java method of the same string name, so a mismatch shows up only
		/// at run time.
		/// </summary>
		public void createBannerView(string spotkey , int gravity){			bannerAndroidObject.Call("create" , spotkey , gravity);
		}
		
		public void startBannerAd(string spotkey){			bannerAndroidObject.Call("startBannerAd" , spotkey);
		}
		
		public void pauseBannerAd(string spotkey){			bannerAndroidObject.Call("pauseBannerAd" , spotkey);
		}
		
		public void stopBannerAd(string spotkey){			bannerAndroidObject.Call("stopBannerAd" , spotkey);
		}
		
		public void setVisibility(bool visible){			bannerAndroidObject.Call("setVisibility" , visible);
		}		    



    }

    

}
