using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's one scene, built as Unity would load it: the objects the scripts are attached to or
/// find by name, with the fields the inspector sets.
/// </summary>
public static class Scene
{
    static GameObject Obj(GameObject parent, string name, params Type[] comps)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform, false);
        foreach (Type t in comps) g.AddComponent(t);
        return g;
    }

    static GameObject At(GameObject g, float x, float y)
    {
        g.transform.localPosition = new Vector3(x, y, 0f);
        return g;
    }

    static void Set(Component c, string field, object value)
    {
        c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(c, value);
    }

    /// <summary>Builds the scene under one root, activates it (Awake in hierarchy order) and returns the root.</summary>
    public static GameObject Build()
    {
        ClearSingletons();
        var root = new GameObject("Scene");
        root.SetActive(false);
        GameObject cam = Obj(root, "MainCamera", typeof(Camera), typeof(CameraUtility));
        cam.tag = "MainCamera";
        cam.transform.localPosition = new Vector3(5520f, -8300f, -15f);
        Obj(root, "ScreenShotCamera", typeof(Camera), typeof(ScreenShotCamera));

        // DialogManager stays awake from the start: the boot's server errors show their dialog.
        Obj(root, "DialogManager", typeof(DialogManager));
        // ServerManager comes before Systems and GameContents: its Awake hides them until the settings are in.
        var server = Obj(root, "ServerManager", typeof(ServerManager)).GetComponent<ServerManager>();
        server.Splash = Obj(root, "Splash", typeof(SpriteRenderer), typeof(TitleScreen));
        server.Systems = Obj(root, "Systems");
        server.GameContents = Obj(root, "GameContents");

        GameObject sys = server.Systems;
        Obj(sys, "SoundManager", typeof(SoundManager)).GetComponent<SoundManager>().BGM = new[] {
            new AudioClip { name = "bgm_home" }, new AudioClip { name = "bgm_enemy" },
            new AudioClip { name = "bgm_story" }, new AudioClip { name = "bgm_story_home" } };
        Obj(sys, "SNSManager", typeof(SNSManager));
        Obj(sys, "UserDataManager", typeof(UserDataManager));
        Obj(sys, "BackGroundManager", typeof(BackGroundManager));
        Obj(sys, "CaptureScreenShotManager", typeof(CaptureScreenShotManager));
        Obj(sys, "InputManager", typeof(InputManager));

        // The loading area: LoadingScene reads its children four levels down by name.
        GameObject window = Obj(Obj(Obj(root, "LoadingScene", typeof(LoadingScene)), "Canvas"), "LoadingWindow", typeof(Image));
        GameObject bar = Obj(window, "ProgressBar");
        for (int i = 1; i <= 8; i++) Obj(bar, "load_gageheart" + i, typeof(Image));
        Obj(window, "ShowDownloadZIP", typeof(Text));
        Obj(window, "Annotation", typeof(Text));

        // GameRoot hides its children until the tables are loaded and the loading animation ends.
        GameObject game = Obj(server.GameContents, "GameRoot", typeof(GameRoot));

        GameObject home = Obj(game, "HomeScene");
        Obj(Obj(home, "TouchProd", typeof(SpriteRenderer), typeof(TouchProd)), "chara", typeof(SpriteRenderer));
        Obj(home, "ShowEnemyFlag", typeof(SpriteRenderer), typeof(ShowEnemyFlag));
        Obj(home, "TapAnim", typeof(Animator), typeof(TapAnim));
        Obj(home, "SpecialAnimation", typeof(Animator), typeof(SpecialAnimation));
        Obj(home, "DamageDisp", typeof(DamageDisp)).GetComponent<DamageDisp>().prefab = Resources.Load<GameObject>("Prefab/DamageDispNum");

        // Positions only where the code reads them: the bubbles (the ad bubbles in world space) fill the
        // tap area, the effects fly to tap_status, the mini character spawns its bubbles where it stands.
        GameObject tap = At(Obj(game, "TapScene"), 1620f, -2420f);
        Obj(tap, "HomeSerifCollector");
        Obj(tap, "EffectGetAngerCollector");
        Obj(tap, "EffectDisAppearCollector");
        GameObject tapStatus = At(Obj(tap, "tap_status", typeof(TapStatus)), 200f, 400f);
        Obj(tapStatus, "serif", typeof(SpriteRenderer));
        Obj(tapStatus, "text", typeof(TextMesh));
        var chara = At(Obj(tap, "DispChara", typeof(SpriteRenderer), typeof(DispChara)), 0f, -300f).GetComponent<DispChara>();
        chara.animChangeTime = 0.5f; chara.animTapChangeTime = 0.1f; chara.tapAnimTime = 1f;

        GameObject history = Obj(game, "HistoryScene");
        GameObject status = Obj(history, "StatusContents", typeof(StatusContents));
        Obj(status, "RowDailyWork"); Obj(status, "RowSubStory"); Obj(status, "RowStory");
        Obj(Obj(history, "OmoideContents", typeof(OmoideContents)), "RowOmoide");
        Obj(history, "OmoideBG", typeof(Image), typeof(OmoideScreenBGChanger));

        // Story images and bubbles are placed relative to the controller, in the story area.
        GameObject storyArea = At(Obj(game, "StoryModeScene"), 4220f, -7422f);
        GameObject storyObj = Obj(storyArea, "StoryController", typeof(StoryController));
        Obj(storyObj, "bg_stage", typeof(SpriteRenderer));
        var story = storyObj.GetComponent<StoryController>();
        story.canvas = Obj(storyObj, "Canvas");
        story.storycontents = Obj(story.canvas, "StoryContents", typeof(Image), typeof(Button));
        story.nowFontSize = 24;

        // The header and footer follow the camera from scene to scene.
        GameObject ui = Obj(game, "UI");
        cam.GetComponent<CameraUtility>().followObj = new[] { ui };
        GameObject header = Obj(ui, "Header", typeof(GageSuspend));
        GameObject gage = Obj(header, "GageController", typeof(GageController));
        Obj(gage, "bg_gage", typeof(Image));
        Obj(gage, "gage_surface", typeof(Image));
        Obj(gage, "gage_level", typeof(Text));
        Obj(gage, "icon_gage_father", typeof(Image), typeof(Button));
        Obj(Obj(gage, "enemy_gage"), "EnemyGage", typeof(Image), typeof(EnemyGage)).SetActive(false);
        GameObject exp = Obj(header, "ExpController", typeof(ExpController));
        Obj(exp, "ExpFrame", typeof(SpriteRenderer));
        Obj(exp, "ExpDisp", typeof(Text));
        Obj(exp, "ExpBoostEffect", typeof(SpriteRenderer));
        Obj(header, "ProdCounter", typeof(Text), typeof(ProdCounter));
        Obj(header, "GoalMes", typeof(Text), typeof(GoalMes));
        Obj(header, "SpreadBoostingText", typeof(Text), typeof(SpreadBoostingText));
        Obj(Obj(header, "BoostTime", typeof(LayoutElement), typeof(BoostTime)), "text_boosttime", typeof(Text));
        GameObject footer = Obj(ui, "Footer", typeof(Animator), typeof(Footer));
        footer.GetComponent<Animator>().state = "FooterStay";
        Obj(footer, "CaptureTweet", typeof(Image), typeof(Button), typeof(CaptureTweet));
        Set(Obj(Obj(footer, "bt_home", typeof(Image), typeof(Button)), "LangText", typeof(Text), typeof(LangText)).GetComponent<LangText>(), "GetLangKey", "footer_home");
        Obj(ui, "Console", typeof(Text), typeof(Console));
        Obj(game, "StoryManager", typeof(StoryManager));
        Obj(game, "TutorialController", typeof(TutorialController));

        root.SetActive(true);
        return root;
    }

    /// <summary>Awake keeps the first instance and destroys later copies, so a rebuilt scene starts clean.</summary>
    public static void ClearSingletons()
    {
        ServerManager.instance = null; CameraUtility.instance = null; ScreenShotCamera.instance = null;
        SoundManager.instance = null; SNSManager.instance = null; UserDataManager.instance = null;
        BackGroundManager.instance = null; CaptureScreenShotManager.instance = null; DialogManager.instance = null;
        InputManager.instance = null; LoadingScene.instance = null; DamageDisp.instance = null; StoryController.instance = null;
        ServerManager.isLock = false;
    }
}
