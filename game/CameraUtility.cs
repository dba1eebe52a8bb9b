/*
 * Keeps one persistent camera controller that letterboxes the view to a 640x960 game area and
 * moves the main camera between fixed world positions that stand for screens. Awake keeps only the
 * first instance, sets the viewport rect and resolutionScale through calc_aspect, then fills
 * scenePos via SceneInit, which SceneTrans and BackTrans read. SceneTrans saves the outgoing name
 * in oldScene and the new one in App.sceneName, and BackTrans relies on that shared state.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraUtility : MonoBehaviour
{
    //今回のゲームの画面サイズ
    public static float gameScreenWidth = 640; //横 
    public static float gameScreenHeight = 960; //縦　

    //画面の向き
    bool portrait = true;

    int fixWidth; //Screen.width
    int fixHeight; //Screen.height

    Camera fixedCamera;

    public static float resolutionScale = -1; //UI計算用の倍率

    public Dictionary<string, Vector3> scenePos;

    public GameObject[] followObj;

    public static CameraUtility instance;

    void Awake()
    {
        // A second copy destroys itself, so the static instance and the object kept by
        // DontDestroyOnLoad stay unique across scene loads.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;

        DontDestroyOnLoad(gameObject);

        //Screenサイズ
        fixWidth = Screen.width;
        fixHeight = Screen.height;

        //描画Rectの座標計算
        int shortSide = portrait ? fixHeight : fixWidth; // portraitならfixHeightを指定
        int longSide = portrait ? fixWidth : fixHeight; // portraitならfixWidthを指定

        fixedCamera = GetComponent<Camera>();
        fixedCamera.rect = calc_aspect(shortSide, longSide, out resolutionScale);
        SceneInit();
    }

    /// <summary>
    /// 描画矩形を計算
    /// </summary>
    Rect calc_aspect(float width, float height, out float res_scale)
    {
        // ゲームの縦横比
        float target_aspect = gameScreenWidth / gameScreenHeight;

        // 本来の縦横比
        float window_aspect = (float)Screen.width / (float)Screen.height;

        // ゲーム画面の縦横比に対して、本来のスクリーンが横か縦か、何倍か
        float scale = window_aspect / target_aspect;

        Rect r = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

        // Example: 1080x1920 gives window aspect 0.5625 against 0.6667, so scale is 0.84375, y is
        // 0.078 and height is 0.84375, leaving bars above and below.
        if (1.0f > scale) { // 本来が縦に長い
            r.x = 0.0f; // 0%から描画
            r.width = 1.0f; // 100% 使って描画
            r.y = (1.0f - scale) / 2.0f; //scale値での余りを「上下に」半分ずつ
            r.height = scale; // scale値の分だけ使って描画

            // widthの画像が、古いScreen.widthから何倍になったか
            res_scale = Screen.width / (float)width;
        }
        else {
            // Wider screens invert the ratio. For example, 1536x2048 gives scale 1.125, which
            // becomes 0.889, so x is 0.056 and width is 0.889, leaving bars left and right.
            scale = 1.0f / scale;
            r.x = (1.0f - scale) / 2.0f;
            r.width = scale;
            r.y = 0.0f;
            r.height = 1.0f;
            res_scale = Screen.height / (float)height;
        }
        return r;
    }

    void SceneInit()
    {
        // Each stored position is shifted by half the game area, so the camera centres on that
        // area; z of -15 is the camera's depth.
        Vector3 halfRes = new Vector3(gameScreenWidth / 2, -gameScreenHeight / 2, -15f);

        //カメラの移動先
        scenePos = new Dictionary<string, Vector3>();
        scenePos.Add("HomeScene", new Vector3(0f, 0f, 0f) + halfRes);
        scenePos.Add("TapScene", new Vector3(1300f, -1940f, 0f) + halfRes);
        scenePos.Add("HistoryScene", new Vector3(2600f, -3880f, 0f) + halfRes);
        scenePos.Add("StoryModeScene", new Vector3(3900f, -6942f, 0f) + halfRes);
        scenePos.Add("LoadingScene", new Vector3(5200f, -7820f, 0f) + halfRes);
    }

    private string oldScene;
    private string nowScene;

    /// <summary>
    /// シーン遷移する
    /// </summary>
    /// <param name="nextScene">遷移先のシーン</param>
    public void SceneTrans(string nextScene)
    {
        nowScene = nextScene;
        if (VelriNex.App.sceneName == nextScene)
            return;

        oldScene = VelriNex.App.sceneName;
        VelriNex.App.sceneName = nowScene;
        // This moves Camera.main, which need not be this component's camera. An unknown name
        // throws KeyNotFoundException after App.sceneName has already changed.
        Camera.main.transform.position = scenePos[nextScene];

        //カメラに追従するオブジェクトの移動
        foreach (GameObject obj in followObj)
        {
            if (obj == null)
                continue;

            // Followers take only x and y and keep their own z.
            Vector3 pos = obj.transform.position;
            pos.x = scenePos[nextScene].x;
            pos.y = scenePos[nextScene].y;
            obj.transform.position = pos;
        }
    }

    /// <summary>
    /// 前のシーンに戻る
    /// </summary>
    public void BackTrans()
    {
        // SceneTrans overwrites oldScene with the scene being left, so two BackTrans calls in a
        // row switch back and forth between the same two scenes.
        nowScene = oldScene;
        SceneTrans(oldScene);
    }
}
