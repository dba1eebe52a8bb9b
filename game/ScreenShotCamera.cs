/*
 * Keeps one persistent camera whose viewport is letterboxed or pillarboxed to a 640 by 960 layout,
 * and on request saves the next rendered frame as a PNG. ScreenShot only sets a flag, and
 * OnPostRender acts on it after the camera has drawn.
 */
using UnityEngine;
using System.IO;

public class ScreenShotCamera : MonoBehaviour {

	public static ScreenShotCamera instance;
	int fixWidth, fixHeight;

    public static float gameScreenWidth = 640;
    public static float gameScreenHeight = 960;
    public static float resolutionScale = -1;

	RenderTexture render_tex;
	Camera fixedCamera;

	bool isSS = false;
	bool portrait = true;

	public void ScreenShot() {isSS = true; }

	void Awake() {
		
		//カメラがすでにあるなら削除する 
		if (instance != null) { Destroy(this.gameObject); return; }
		
		instance = this;
		DontDestroyOnLoad(this.gameObject);
		
		// Record the current screen size
		fixWidth = Screen.width;
		fixHeight = Screen.height;
		
		int width, height;
		
		if(portrait) {
			
			width = fixHeight;
			height = fixWidth;
			
		} else {
			
			width = fixWidth;
			height = fixHeight;
			
		}
		
		fixedCamera = GetComponent<Camera>();
		fixedCamera.rect = calc_aspect(width, height, out resolutionScale);
		
	}



	/// <summary>
	/// The aspect comes from Screen, not from the arguments, which only feed res_scale. A 1080 by
	/// 1920 screen gives scale 0.5625 / 0.667 ≈ 0.84, so the viewport is centred vertically with y
	/// ≈ 0.08 and height 0.84. A 1536 by 2048 screen gives 1.125, which is inverted to 0.889 for a
	/// centred width with x ≈ 0.056.
	/// </summary>
	Rect calc_aspect(float width, float height, out float res_scale) {

		float target_aspect = gameScreenWidth / gameScreenHeight;
		float window_aspect = (float)Screen.width / (float)Screen.height;
		
		float scale=window_aspect/target_aspect;
		Rect r=new Rect(0,0,1,1);
		
		if (1.0f>scale) {
			
			r.x=0;
			r.width=1.0f;
			r.y=(1.0f-scale)/2.0f;
			r.height=scale;
			
			res_scale = Screen.width / width;
			
		}else {

			
			scale=1.0f/scale;
			r.x=(1.0f-scale) / 2.0f;
			r.width=scale;
			r.y=0;
			r.height=1.0f;
			
			res_scale = Screen.height / height;
			
		}
		
		
		
		return r;
	}

	void OnPostRender() {

		// The flag is cleared first, so one ScreenShot call captures one frame; Img/src.png is
		// overwritten each time.
		if(isSS == false) return;
		isSS = false;

		//スクリーンショット
		Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		texture.Apply();

		var data = texture.EncodeToPNG();
		Destroy(texture);
        		
		File.WriteAllBytes(Application.persistentDataPath + "/Img/src.png", data);


		
	}
}
