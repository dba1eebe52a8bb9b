/*
 * Runs the game offline on a fresh data folder and checks the data-driven jobs: single popups and
 * windows, sprite caching, restoring a save, language files and token filling, tutorial steps,
 * simple popups with the status rows that follow App, and the speech bubbles that fill the tap
 * gauge. Most tests call Start twice. The first run makes the save, and the second behaves like a
 * returning player. Dispose clears the singletons, the loading flag and the language override, so
 * one test's scene objects and settings never carry into the next.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VelriNex;
using Xunit;

public class DataJobTests : IDisposable
{
    public void Dispose()
    {
        Scene.ClearSingletons();
        App.isLoadingAnim = false;
        Environment.SetEnvironmentVariable("GAME_LANGUAGE", null);
    }

    /// <summary>Starts the game offline on the current data folder; afterData runs once the tables and save are in.</summary>
    static void Start(Action afterData = null)
    {
        Harness.Start();
        // Waits up to 300 frames for line table 9 to load, the last one the later asserts need.
        // afterData then sees the save as loaded but still in LoadingScene, before any scene logic
        // has run on it.
        Assert.True(Host.RunUntil(() => App.serifs != null && App.serifs[9] != null, 300));
        if (afterData != null) afterData();
        // Scene objects are live only after leaving LoadingScene; the extra frame lets their Start
        // methods run before the caller asserts.
        Assert.True(Host.RunUntil(() => App.sceneName != "LoadingScene", 100));
        Host.Frame();
    }

    static string[] Row(string table, int i)
    {
        return Resources.Load<TextAsset>("la_JP/" + table).text.Replace("\r", "").Split('\n')[i].Split(',');
    }

    static string Text(GameObject popup, string child)
    {
        return popup.transform.Find("AnimRoot/Canvas/" + child).GetComponent<Text>().text;
    }

    [Fact]
    public void UtilKeepsOnePopupAndOneWindowAndCachesSprites()
    {
        string dir = Harness.Fresh();
        // Only one popup is kept: a second request returns null unless the fourth argument forces
        // it, and a forced request for a prefab that does not exist also returns null and leaves
        // the open popup alone.
        GameObject a = Util.CreatePopup("Prefab/SimplePopup_1", "a");
        Assert.Same(a, App.nowPopupObj);
        Assert.Null(Util.CreatePopup("Prefab/SimplePopup_1", "b"));
        Assert.Null(Util.CreatePopup("Prefab/Nothing", "c", null, true));
        GameObject b = Util.CreatePopup("Prefab/SimplePopup_1", "b", null, true);
        // The forced popup replaces the old one at once, but the old object is only gone after a
        // frame.
        Host.Frame();
        Assert.True(a == null && b != null && App.nowPopupObj == b);

        GameObject w = Util.CreateWindow("Prefab/WindowShop", "WindowShop");
        Assert.Null(Util.CreateWindow("Prefab/WindowShop", "WindowShop2"));
        GameObject w2 = Util.CreateWindow("Prefab/WindowShop", "WindowShop2", null, true);
        Host.Frame();
        Assert.True(w == null && App.nowWindowObj == w2);

        // A story popup needs no force flag; it still closes the open popup.
        GameObject story = Util.CreateStoryPopup("hello");
        Host.Frame();
        Assert.True(b == null && App.nowPopupObj == story);
        Assert.Equal("hello", story.transform.FindDeep("Text").GetComponent<Text>().text);

        File.WriteAllBytes(Path.Combine(dir, "face.png"), new Texture2D(32, 16).EncodeToPNG());
        Util.ResetSprite();
        // The file is read once and then cached under its name, so the same Sprite comes back
        // after the file is deleted.
        Sprite s = Util.GetSprite("face.png", Util.center);
        File.Delete(Path.Combine(dir, "face.png"));
        Assert.Same(s, Util.GetSprite("face.png", Util.center));
        Assert.Equal(new Vector3(32, 16, 0), s.bounds.size);
        // 32 x 16 = 512: the texture's pixel count is added to the running total.
        Assert.Equal(512d, Util.texAmountSize);
        // With the extra argument true the cache is not used, and since the file is gone the call
        // gives null.
        Assert.Null(Util.GetSprite("face.png", Util.center, true));
    }

    [Fact]
    public void ASavedGameRestartsTheTutorialOnlyOnTheTutorialStage()
    {
        Harness.Fresh();
        Start();
        // On a first run with no save, story 1 is asked for; offline it ends at once, so loading
        // carries on.
        Assert.Equal(1, App.selectStoryID); // the first run asked for story 1 (offline it ends at once)

        // These keys mark tutorial progress on stage 1. On restart at that stage they are removed
        // with tutorial_complete, and prod goes back to 0 while the lifetime ruikeiProd of 77 is
        // kept.
        User.SetData("T1S", "1"); User.SetData("T18G", "1"); User.SetData("enable_sns_boost", "1"); User.SetData("tutorial_complete", "1");
        User.SetData("prod", "50"); User.SetData("ruikeiProd", "77");
        User.Save();
        Start(() =>
        {
            Assert.Equal(77m, App.ruikeiProd);
            Assert.Equal(0m, App.prod);
            Assert.False(User.IsUserData("T1S") || User.IsUserData("T18G") || User.IsUserData("enable_sns_boost"));
            Assert.False(User.IsUserData("tutorial_complete"));
        });
        Assert.Equal(0, App.selectStoryID);

        User.SetData("T1S", "1"); User.SetData("prod", "50");
        User.Save();
        // On stage 2 the same save is kept as it is, prod of 50 included, and the enable_ flags
        // for the finished tutorial are all written as "1".
        PlayerPrefs.SetInt("stage", 2);
        Start(() =>
        {
            Assert.Equal(50m, App.prod);
            Assert.True(User.IsUserData("T1S"));
            foreach (string k in new[] { "tutorial_complete", "enable_sns_boost", "enable_enemy_touch", "enable_shop_boost", "enable_exp_touch" })
                Assert.Equal("1", User.GetData(k));
        });
    }

    [Fact]
    public void SetLangPicksTheFileBySystemLanguageAndRepFillsTokens()
    {
        Harness.Fresh();
        // GAME_LANGUAGE overrides the system language. User.Init runs before each SetLang so the
        // choice is made again from a clean user state.
        Environment.SetEnvironmentVariable("GAME_LANGUAGE", "English");
        User.Init(); App.SetLang();
        Assert.Equal("la_EN", App.LANGUAGE_ROOT);
        string en = App.GetLang("server_error_title");
        Environment.SetEnvironmentVariable("GAME_LANGUAGE", "Japanese");
        User.Init(); App.SetLang();
        Assert.Equal("la_JP", App.LANGUAGE_ROOT);
        Assert.Equal("Connection error", en);
        Assert.Equal("通信エラー", App.GetLang("server_error_title"));
        // A key missing from the language table gives an empty string, not an error.
        Assert.Equal("", App.GetLang("no_such_key"));

        User.Set(new System.Collections.Generic.Dictionary<string, string> { { "username", "Ann" }, { "prod", "999" } });
        App.prod = 12.7m;
        // %username% comes from the user data, but %prod% comes from App.prod and is truncated
        // (12.7 gives 12), not from the stored 999. %0% takes the first array value, and %newline%
        // and %comma% become a line break and a comma.
        Assert.Equal("Ann:12:5" + Environment.NewLine + "a,b", App.Rep("%username%:%prod%:%0%%newline%a%comma%b", new[] { 5m }));
    }

    [Fact]
    public void TutorialShowsStepPopupAndArrowAdvancesOnConditionAndEndsWhenComplete()
    {
        Harness.Fresh();
        Start();
        // The second Start loads the save from the first, and the tutorial's first step then sets
        // T1G within 10 frames.
        Start();
        Assert.True(Host.RunUntil(() => User.IsUserData("T1G"), 10));
        Assert.Equal("タップ画面へ行こう", Text(App.nowPopupObj, "Text"));
        Assert.Equal(new Vector3(305, -758, -10.2f), GameObject.Find("tutorial_arrow").transform.position);

        CameraUtility.instance.SceneTrans("TapScene");
        // Three frames cover the camera move and the popup swap that follows it.
        Host.Frames(3);
        Assert.Equal("吹き出しをタップしよう", Text(App.nowPopupObj, "Text"));
        Assert.Equal(new Vector3(1700, -2381, -10.2f), GameObject.Find("tutorial_arrow").transform.position);
        Assert.False(User.IsUserData("T3S"));
        // A tap gauge above 10 ends the bubble step, and T3S is set on the next frame.
        App.tapGage = 11;
        Host.Frame();
        Assert.True(User.IsUserData("T3S"));

        User.SetData("tutorial_complete", "1");
        // Once tutorial_complete is set, the controller and its arrow remove themselves within two
        // frames.
        Host.Frames(2);
        Assert.Null(GameObject.Find("TutorialController"));
        Assert.Null(GameObject.Find("tutorial_arrow"));
    }

    [Fact]
    public void SimplePopTypesFillTheirTextsAndStatusRowsFollowApp()
    {
        string dir = Harness.Fresh();
        Start();
        PlayerPrefs.SetInt("stage", 2);
        Start();
        Func<string, string, Button> icon = (row, name) => GameObject.Find(row).transform.FindDeep(name).GetComponent<Button>();
        // On stage 2 with no daily work done, only the first daily-work icon can be clicked, and
        // neither story row's fourth icon can.
        Assert.True(icon("RowDailyWork", "Image1").interactable);
        Assert.False(icon("RowDailyWork", "Image2").interactable);
        Assert.False(icon("RowStory", "Image4").interactable || icon("RowSubStory", "Image4").interactable);

        Assert.Equal("タップ画面へ行こう", Text(Util.CreateSimplePop("tutorial_1"), "Text"));
        Directory.CreateDirectory(Path.Combine(dir, "Img"));
        File.WriteAllBytes(Path.Combine(dir, "Img/src.png"), new Texture2D(800, 1000).EncodeToPNG());
        Util.ResetSprite();
        GameObject daily = Util.CreateSimplePop("dailywork_1");
        Assert.Equal(new[] { "日常1", "思い出の一枚" }, new[] { Text(daily, "Name"), Text(daily, "Desc") });
        // The 800x1000 source image is shown at 320x400, which keeps its 4:5 shape.
        Assert.Equal(new Vector2(320, 400), daily.transform.Find("AnimRoot/Canvas/Image").GetComponent<RectTransform>().sizeDelta);
        GameObject boost = Util.CreateSimplePop("boost");
        Assert.Equal(new[] { "ブースト", "売上の速さが上がる" }, new[] { Text(boost, "Name"), Text(boost, "Desc") });
        GameObject weapon = Util.CreateSimplePop("weapon");
        Assert.Equal("武器", Text(weapon, "Name"));
        // The weapon popup fills only its name; it has no Desc child.
        Assert.Null(weapon.transform.Find("AnimRoot/Canvas/Desc"));
        Assert.NotNull(Util.CreateSimplePop("story_after_share_4"));
        // Opening this popup also picks story 4, counts it as looked at in slot 3 and sets the
        // matching annotation flag.
        Assert.Equal(new[] { 4, 1 }, new[] { App.selectStoryID, App.cntLookedStory[3] });
        Assert.True(App.isAnnotation[3][3]);
        // A popup name that is not known returns null.
        Assert.Null(Util.CreateSimplePop("no_such_popup"));

        // One finished daily work makes the second daily icon and both story rows' fourth icons
        // clickable on the next frame.
        App.dailywork[1] = 1;
        Host.Frame();
        Assert.True(icon("RowDailyWork", "Image2").interactable);
        Assert.True(icon("RowStory", "Image4").interactable && icon("RowSubStory", "Image4").interactable);

        // A row click lets the next one through once no popup is open.
        Host.Click("bt_close");
        Host.Frame();
        Assert.True(App.nowPopupObj == null);
        // Two rounds show that closing the popup frees the row lock, so the same row opens again.
        for (int i = 0; i < 2; i++)
        {
            Host.Click("RowSubStory/Image4");
            Assert.NotNull(GameObject.Find("SubStoryMemoirsPopup"));
            Assert.True(Host.Click("SubStoryMemoirsPopup/bt_close"));
            Host.Frame();
        }
    }

    [Fact]
    public void BubblesSpawnAtTheLevelIntervalAndATapFillsTheGauge()
    {
        Harness.Fresh();
        Start();
        PlayerPrefs.SetInt("stage", 2);
        Start();
        // Empty lines are dropped so every bubble that spawns has text, which the bubble helper
        // below waits for.
        App.serifs[App.stage - 1] = App.serifs[App.stage - 1].Where(line => line != "").ToArray(); // bubbles that have something to say
        float interval = App.levelDesign[App.stage - 1][5];
        // The spawn interval is in seconds and the host runs 30 frames a second. Five frames
        // before it no bubble is out, and five frames after it one is.
        Host.Frames((int)(interval * 30) - 5);
        Assert.Equal(0, App.showingSerifNum);
        Host.Frames(10);
        Assert.Equal(1, App.showingSerifNum);

        Func<GameObject> bubble = () =>
        {
            Assert.True(Host.RunUntil(() => { GameObject g = GameObject.Find("SerifButton"); return g != null && !string.IsNullOrEmpty(g.GetComponentInChildren<TextMesh>().text); }, 700));
            return GameObject.Find("SerifButton");
        };
        GameObject first = bubble();
        // showingSerifNum is raised by 2 so the check below can show that removing a bubble lowers
        // it by at most one. The new name keeps GameObject.Find from picking up a later bubble.
        App.tapGage = 0; App.showingSerifNum += 2; first.name = "held";
        int shown = App.showingSerifNum;
        Assert.True(Host.Tap("held"));
        Assert.Equal(1, App.tapGage);
        Assert.NotNull(GameObject.Find("effect_get_anger"));
        Host.Tap("held"); // the finger stays on the bubble for another frame
        Assert.True(Host.RunUntil(() => first == null, 60));
        // The second tap while the finger stays must not count the bubble twice, so the count
        // drops by at most one.
        Assert.True(App.showingSerifNum >= shown - 1);

        GameObject second = bubble();
        // A boost is running while the gauge goes from max - 1 to max, and the tap still stops at
        // tapGageMax.
        App.tapGage = App.tapGageMax - 1; App.boostTimer = 60; App.prodBoostSpeed = 5;
        Host.Tap("SerifButton");
        Assert.Equal(App.tapGageMax, App.tapGage);
        // An enemy that shows up while the bubble fades does not keep it on screen.
        App.isEnemyExist = true; Host.Frames(5); App.isEnemyExist = false; // an enemy comes while it fades
        Assert.True(Host.RunUntil(() => second == null, 60));

        Host.Frame();
        shown = App.showingSerifNum;
        // A bubble whose line is empty takes itself away, so the raised count goes back to what it
        // was within two frames.
        App.serifs[App.stage - 1] = new[] { "" }; // a bubble with nothing to say
        App.showingSerifNum++;
        Host.Frames(2);
        Assert.Equal(shown, App.showingSerifNum);
    }
}
