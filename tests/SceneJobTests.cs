/*
 * Boots the game online and plays through the running scenes. It covers autosave and restore,
 * enemy arrival and damage, selling tapped products, buying in the shop, sharing and its chip
 * rewards, the status rows' click lock, memory and character popups, stage clear, background music
 * and sound effects, the banner ad, and the small displays. Home ends the first run's story and by
 * default marks the tutorial done, so the later waits are not held by tutorial steps. Chips sets
 * the player's chips and pushes them to the server. Timing is in frames, 30 to a second.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VelriNex;
using Xunit;

public class SceneJobTests
{
    /// <summary>Boots online on a fresh data folder, ends the first run's story 1 and finishes the tutorial unless asked not to.</summary>
    static string Home(bool tutorialDone = true)
    {
        string dir = Harness.Boot();
        // The first online run starts in story 1. The helper waits for its animation, ends it, and
        // so lands in HomeScene.
        Assert.True(Host.RunUntil(() => App.sceneName == "StoryModeScene" && App.isStoryModeAnim, 600));
        StoryController.instance.StoryEnd();
        if (tutorialDone) foreach (string k in new[] { "tutorial_complete", "enable_sns_boost", "enable_enemy_touch", "enable_shop_boost", "enable_exp_touch" })
            User.SetData(k, "1");
        Host.Frame();
        return dir;
    }

    /// <summary>
    /// User.chip alone is local. The sync makes the server agree, so a purchase or grant checked
    /// against the server sees the same number.
    /// </summary>
    static void Chips(int n) { User.chip = n; Harness.Sync(ServerManager.instance.LocalToServer()); }
    static T Get<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }
    static string Text(string name) { return Get<Text>(name).text; }

    [Fact]
    public void AutosavePauseAndQuitKeepWhatTheNextStartRestores()
    {
        string dir = Home();
        Func<string, bool> saved = line => File.ReadAllLines(Path.Combine(dir, "savedata.txt")).Contains(line);
        Assert.False(saved("tutorial_complete,1"));
        // 31 seconds of frames pass before the flag shows in the file, so autosave runs on a timer
        // and not on each change.
        Host.Frames(30 * 31);
        Assert.True(saved("tutorial_complete,1"));
        App.ruikeiProd = 77m;
        // Pausing and quitting both write the save at once.
        Host.Pause();
        Assert.True(saved("ruikeiProd,77"));
        Host.Resume();
        // A username with a comma must still round-trip, even though each save line is written as
        // key,value.
        App.ruikeiProd = 88m; App.BGM_ID = 2; App.charaSpeed[0] = 3m; App.username = "Hana, Jr.";
        Host.Quit();
        Assert.True(saved("ruikeiProd,88"));

        App.ruikeiProd = 0m; App.BGM_ID = -1;
        Harness.Start();
        Assert.True(Host.RunUntil(() => App.sceneName == "HomeScene", 600));
        Assert.Equal(88m, App.ruikeiProd);
        Assert.Equal(2, App.BGM_ID);
        Assert.Equal(3m, App.charaSpeed[0]);
        Assert.Equal("Hana, Jr.", App.username);
    }

    [Fact]
    public void EnemyComesAfterBombspanDrainsProdAndLeavesWithTheDamageLogged()
    {
        Home();
        float[] row = App.levelDesign[App.stage - 1];
        App.gageGoal = 100000; App.prod = 1000; App.enemyHP = 5; App.enemyHPMAX = 10;
        float t0 = Time.time;
        App.enemyAppearCheckCnt = 0;
        Assert.True(Host.RunUntil(() => App.isEnemyExist, 2000));
        // The enemy comes BOMBSPAN seconds after the count is reset, within a second either way.
        Assert.InRange(Time.time - t0, row[(int)LEVELDESIGN_CSV.BOMBSPAN] - 1, row[(int)LEVELDESIGN_CSV.BOMBSPAN] + 1);
        Assert.Equal("出現中", App.enemyLog[0, 1]);
        Host.Frames(2);
        Assert.Equal(new Color(1, 0, 0, 1), Get<Text>("ProdCounter").color);
        Assert.True(Get<SpriteRenderer>("ShowEnemyFlag").enabled);
        // The enemy gauge shows HP over max: 5 / 10 = 0.5.
        Assert.Equal(0.5f, Get<Image>("EnemyGage").fillAmount);
        Assert.Equal(1000m, App.prod);

        Assert.True(Host.RunUntil(() => App.prod < 1000m, 200));
        // prod only starts to drain once the enemy has stayed CHASEDEALY seconds, within about
        // three frames.
        Assert.InRange(App.timerEnemyDwell, row[(int)LEVELDESIGN_CSV.CHASEDEALY], row[(int)LEVELDESIGN_CSV.CHASEDEALY] + 0.1f);
        Assert.True(Host.RunUntil(() => !App.isEnemyExist, 1000));
        // The log stores the change as a negative whole number: prod minus the 1000 it started
        // with.
        Assert.Equal("" + (int)(App.prod - 1000m), App.enemyLog[0, 2]);
        Assert.True(App.prod < 700m);
        Host.Frame();
        Assert.Equal(new Color(0, 0, 0, 1), Get<Text>("ProdCounter").color);
        Assert.Null(GameObject.Find("EnemyGage"));
        // When the enemy leaves, the counter turns black again, the gauge is removed and the text
        // shows the yen sign with the whole prod.
        Assert.Equal("￥" + (int)App.prod, Text("ProdCounter"));
    }

    [Fact]
    public void EnemyWaitsForPopupsStaysDuringTutorialAndLogsNoDamageOnZeroProd()
    {
        Home();
        int span = (int)App.levelDesign[App.stage - 1][(int)LEVELDESIGN_CSV.BOMBSPAN];
        // One check before BOMBSPAN, so the enemy would come next. The open popup holds it back
        // for 90 frames.
        App.enemyAppearCheckCnt = span - 1;
        GameObject pop = Util.CreatePopup("Prefab/SimplePopup_1", "SimplePopup");
        Host.Frames(90);
        Assert.False(App.isEnemyExist);
        UnityEngine.Object.Destroy(pop);
        Assert.True(Host.RunUntil(() => App.isEnemyExist, 40));

        App.prod = 0;
        Assert.True(Host.RunUntil(() => !App.isEnemyExist, 600));
        // With prod at 0 nothing can be taken, so the log's damage column holds the no-damage text
        // and not a number.
        Assert.Equal("被害なし", App.enemyLog[0, 2]);

        User.DeleteData("tutorial_complete");
        // Without tutorial_complete, a forced appearance stays for all 600 frames and never leaves
        // by itself.
        App.enemyAppearCheckCnt = 1001;
        Host.Frame();
        Assert.True(App.isEnemyExist);
        Host.Frames(600);
        Assert.True(App.isEnemyExist);
    }

    [Fact]
    public void TappedProductsSellAtHomeOneASecondPassSaveUpSalesAndStopAtTheGoalAndForAnEnemy()
    {
        Home(false);
        CameraUtility.instance.SceneTrans("TapScene");
        // Taps a bubble every 15 frames until the gauge passes 10. In TapScene this only fills the
        // gauge; prod stays 0.
        for (int i = 0; i < 300 && App.tapGage <= 10; i++) { Host.Tap("SerifButton"); Host.Frames(15); }
        Assert.True(User.IsUserData("T3S"));
        Assert.Equal(0m, App.prod);

        CameraUtility.instance.SceneTrans("HomeScene");
        Assert.True(Host.RunUntil(() => App.prod > 0, 40));
        decimal prod = App.prod; int held = App.tapGage;
        Host.Frames(95);
        // About three seconds at home sell three products: prod rises by 3 x touchPower and the
        // gauge drops by 3.
        Assert.Equal(prod + 3 * App.touchPower, App.prod);
        Assert.Equal(held - 3, App.tapGage);
        Assert.False(User.IsUserData("T6S"));
        Assert.True(Host.RunUntil(() => User.IsUserData("T6S"), 300));
        // The T6S step is reached once prod comes to 10.
        Assert.Equal(10m, App.prod);

        App.prod = App.gageGoal - 1;
        Host.Frames(95);
        // A sale that would pass the goal stops at gageGoal.
        Assert.Equal(App.gageGoal, App.prod);
        App.enemyAppearCheckCnt = 1001; App.tapGage = 5;
        Host.Frames(95);
        Assert.True(App.isEnemyExist);
        // While the enemy is there nothing is sold, so the gauge keeps its 5.
        Assert.Equal(5, App.tapGage);
    }

    [Fact]
    public void WeaponBuyStopsAtTheLimitRefusedBuysPlayNotBuyAndABoostBuyStartsTheBoost()
    {
        Home();
        int w = App.WEAPON_INDEX;
        App.itemNum[w] = App.itemLimit[w] - 1;
        // Exactly the cost of one more weapon, so the purchase reaches the limit and spends every
        // chip.
        Chips((int)App.itemCost[w]);
        GameObject pop = Util.CreateSimplePop("weapon");
        Host.Frame();
        Host.Click("bt_weapon");
        Assert.True(Host.RunUntil(() => pop == null, 100));
        Assert.Equal(App.itemLimit[w], App.itemNum[w]);
        Assert.Equal(0, User.chip);

        pop = Util.CreateSimplePop("weapon");
        Host.Frame();
        Host.Click("bt_weapon");
        Host.Frames(30);
        Assert.Equal(App.itemLimit[w], App.itemNum[w]);
        // At the limit the buy is refused: the count stays and the popup plays its NotBuy state.
        Assert.Equal("NotBuy", pop.GetComponent<Animator>().state);

        pop = Util.CreateSimplePop("boost");
        Host.Frame();
        Host.Click("bt_boost_1");
        Host.Frames(30);
        Assert.Equal("NotBuy", pop.GetComponent<Animator>().state);
        // With no chips the boost buy is refused and the popup stays open, so no boost starts.
        Assert.True(pop != null && App.boostTimer <= 0);

        Chips(1);
        Util.CreateWindow("Prefab/WindowShop", "WindowShop");
        Host.Frame();
        Assert.True(Get<Button>("bt_boost").interactable);
        Host.Click("bt_boost_1");
        Assert.True(Host.RunUntil(() => App.boostTimer > 0, 100));
        // One chip buys the boost through the shop window. The boost speed becomes 2, and the
        // boost popup still open from before is closed.
        Assert.Equal(2m, App.prodBoostSpeed);
        Assert.Equal(0, User.chip);
        Host.Frame();
        Assert.True(pop == null);
        // The shop's boost button goes off while a boost runs.
        Assert.False(Get<Button>("bt_boost").interactable);
    }

    [Fact]
    public void CaptureSharesThroughTwitterAndStartsTheSpreadBoost()
    {
        string dir = Home();
        PlayerPrefs.DeleteAll();
        Host.Click("CaptureTweet");
        Host.Frame();
        // Capturing writes the screenshot into the data folder before the share popup opens and
        // shows it as the thumbnail.
        Assert.True(File.Exists(Path.Combine(dir, "Img/src.png")));
        Assert.True(Host.RunUntil(() => GameObject.Find("SharePopup") != null, 40));
        Host.Frames(5);
        Assert.NotNull(Get<SpriteRenderer>("Thum").sprite);
        Assert.Equal(App.GetLang("share_popup_text"), Text("SharePopup/Text"));

        Host.Click("bt_tweet");
        Assert.Contains("[android] Intent.setPackage com.twitter.android", Harness.log.ToString());
        Assert.Contains("[android] Activity.startActivity", Harness.log.ToString());
        Assert.True(Host.RunUntil(() => GameObject.Find("Dialog") != null, 100));
        // Each share adds one to nowCallCnt. The prefs were cleared, so this is the first call of
        // the day.
        Assert.Equal(1, PlayerPrefs.GetInt("nowCallCnt"));
        Assert.Equal("SNSブースト開始!", Text("Dialog/Message"));
        Host.Click("Dialog/Button");
        // Closing the dialog starts the spread timer at its full length, and the capture button
        // stays off while it runs.
        Assert.Equal(App.SocialSpreadTime, App.socialSpreadTimer);
        Host.Frame();
        Assert.Null(GameObject.Find("SharePopup"));
        Assert.False(Get<Button>("CaptureTweet").interactable);
    }

    [Fact]
    public void ShareGrantsChipsUntilTheDailyLimitThenShowsTheLimitMessage()
    {
        Home();
        PlayerPrefs.DeleteAll();
        Chips(5);
        // The server keeps 5 while the local count is 0, so the asserts below read the grants from
        // the server total.
        User.chip = 0;
        App.postboostMode = 1;
        SNSManager.instance.Share("text", "url");
        Assert.Contains("[android] Activity.startActivity", Harness.log.ToString());
        Assert.True(Host.RunUntil(() => GameObject.Find("Dialog") != null, 100));
        Assert.Equal(string.Format(App.GetLang("get_prod_mes"), 10), Text("Dialog/Message"));
        Host.Click("Dialog/Button");
        Host.Frames(30);
        // 5 on the server plus the 10 granted is 15.
        Assert.Equal(15, Harness.ServerChips());

        App.postboostMode = 0; App.isPostBoost = true; // a share whose boost flag alone grants the chips, through LINE
        SNSManager.instance.PostToLINE("a b #c", "http://x/?y=1&z=2");
        Assert.Contains("[device] open URL line://msg/text/a%20b%20%23c%20-%20http%3A%2F%2Fx%2F%3Fy%3D1%26z%3D2", Harness.log.ToString());
        Assert.True(Host.RunUntil(() => GameObject.Find("Dialog") != null, 100));
        Host.Click("Dialog/Button");
        Host.Frames(30);
        Assert.False(App.isPostBoost);
        Assert.Equal(25, Harness.ServerChips());

        App.postboostMode = 1;
        PlayerPrefs.SetInt("nowCallCnt", int.Parse(Server.GetBind("limitShare_limit")));
        SNSManager.instance.Share("text", "url");
        Assert.True(Host.RunUntil(() => GameObject.Find("Dialog") != null, 100));
        // With nowCallCnt already at the server's limit, the dialog shows the limit message and no
        // chips are granted, so 25 stays.
        Assert.StartsWith(Server.GetBind("limitShare_limit_mes_jp").Substring(0, 10), Text("Dialog/Message"));
        Host.Frames(90);
        Assert.Equal(25, User.chip);
    }

    [Fact]
    public void AStatusRowClickLocksTheRowsUntilThePopupItOpenedHasClosed()
    {
        Home();
        Host.Click("RowDailyWork/Image1");
        // One frame lets the face image arrive before the popup opens.
        Host.Frame(); // the face downloads, then the popup opens
        Assert.Equal("SimplePopup", App.nowPopupObj.name);
        Host.Click("RowStory/Image1");
        // While that popup is open, clicks on the other rows are ignored.
        Assert.NotEqual("StoryModeScene", App.sceneName);
        Host.Click("bt_close");
        Host.Frames(2);
        // After close and two frames, the lock is free and the story row opens the story.
        Host.Click("RowStory/Image1");
        Assert.Equal("StoryModeScene", App.sceneName);
    }

    [Fact]
    public void MemoryRowOpensThePopupWhoseButtonTogglesTheBackground()
    {
        Home();
        App.omoide[1] = 1; App.omoide[2] = -1;
        Host.Frame();
        // The click lands on the row, but a memory at -1 opens no popup.
        Assert.True(Host.Click("Row3"));
        Assert.Null(App.nowPopupObj);
        Host.Click("Row2");
        Host.Frame();
        // Row2 opens memory 2, which is read from omoide[1].
        Assert.Equal(2, App.selectOmoideID);
        Assert.Equal("OmoidePopup", App.nowPopupObj.name);
        Host.Frame();
        Host.Click("bt_change");
        Assert.True(App.isDestroyedBGChange);
        Host.Frame();
        Assert.Equal("None", Get<Animator>("OmoidePopup/chara").state);
        Host.Click("bt_change");
        Assert.False(App.isDestroyedBGChange);

        App.omoide[1] = 0;
        // With the memory at 0, the click leaves the flag as it is for that frame, and it reads
        // false after the next frame.
        App.isDestroyedBGChange = true;
        Host.Click("bt_change");
        Assert.True(App.isDestroyedBGChange);
        Host.Frame();
        Assert.False(App.isDestroyedBGChange);
    }

    [Fact]
    public void CharaPopupShowsLevelMoneyNameAndDescription()
    {
        Home();
        App.selectPopupCharaID = 0; App.charaNum[0] = 3; App.touchPower = 5;
        Util.CreateWindow("Prefab/CharaPopup", "CharaPopup");
        Host.Frame();
        string nl = Environment.NewLine;
        // Level shows the current count over the character's cap from column 6, each part followed
        // by a line break.
        Assert.Equal("<color=#FF4C98>レベル</color>" + nl + "3/" + App.chara[0][6] + nl, Text("Mes/Name"));
        // The money line is touchPower per second, here 5.
        Assert.Equal("<color=#DCDC78>落とすお金</color>" + nl + "￥5/秒" + nl, Text("Mes/Desc"));
        Assert.Equal(App.chara[0][7] + nl, Text("text_name"));
        Assert.Equal(App.chara[0][8] + nl, Text("text_desc"));
    }

    [Fact]
    public void StageClearAdvancesTheStageAndNextLoadsTheEventCgThenTheStory()
    {
        string dir = Home();
        App.stage = 1;
        GameObject win = Util.CreateWindow("Prefab/StageClearWindow", "StageClearWindow");
        Host.Frame();
        Assert.True(App.isStoryModeAnim);
        Assert.False(Get<Button>("bt_next").interactable);
        // LoadSprite takes the frame number and loads it from the cleared stage's folder, here
        // stage 1's eventcg_0.
        Host.Send("StageClearWindow", "LoadSprite", "1");
        Assert.Equal("eventcg_0/eventCG_0_1.png", Get<SpriteRenderer>("pure_anim_screen").sprite.name);
        Host.Send("StageClearWindow", "AnimEnd");
        // AnimEnd advances the stage, picks its story, saves the stage in prefs, unlocks the first
        // memory and turns on the next button.
        Assert.Equal(2, App.stage);
        Assert.Equal(2, App.selectStoryID);
        Assert.Equal(2, PlayerPrefs.GetInt("stage"));
        Assert.Equal(new[] { 1, 0 }, App.omoide.Take(2));
        Assert.True(Get<Button>("bt_next").interactable);
        Assert.True(Get<Text>("bt_next/text").enabled);

        Host.Click("bt_next");
        Assert.Equal("LoadingScene", App.sceneName);
        // Next goes through LoadingScene, which downloads the new stage's event image before story
        // mode starts.
        Assert.True(Host.RunUntil(() => App.sceneName == "StoryModeScene", 300));
        Assert.True(File.Exists(Path.Combine(dir, "eventcg_1/eventCG_1_1.png")));
        Assert.True(Host.RunUntil(() => App.isStoryModeAnim, 100));
        Host.Frame();
        Assert.True(win == null);
    }

    [Fact]
    public void StageClearPostsTheCampaignStagesAndWrapsAfterStageNine()
    {
        Home();
        foreach (int s in new[] { 2, 3, 9 })
        {
            App.stage = s;
            Util.CreateWindow("Prefab/StageClearWindow", "StageClearWindow", null, true);
            Host.Frame();
            // Each forced window's AnimEnd runs the clear for that stage.
            Host.Send("StageClearWindow", "AnimEnd");
        }
        // Clearing stage 2 notifies one campaign service and stage 3 another, each with its own
        // ids.
        Assert.Contains("[careward] NotifyPid pid_stage2 cpi_stage2", Harness.log.ToString());
        Assert.Contains("[tapjoy] NotifyPid cpe_stage3", Harness.log.ToString());
        Assert.Equal(1, App.stage);
        Assert.Equal(1, PlayerPrefs.GetInt("stage"));
        Assert.Equal(10, App.selectStoryID);
        // After stage 9 the stage wraps to 1 and story 10 is picked. The & is 1 only if both
        // counts have their lowest bit set.
        Assert.Equal(1, App.cntLookedStory[10] & App.cntLookedStory[11]);
    }

    [Fact]
    public void BgmFollowsTheStateAndClipFilesPlayFromPersistentData()
    {
        string dir = Home();
        AudioSource bgm = SoundManager.instance.GetComponent<AudioSource>();
        Assert.Equal("bgm_home", bgm.clip.name);
        App.isEnemyExist = true; Host.Frame();
        // Music follows a fixed priority: an enemy first, then the home story animation, then the
        // story scene, then home.
        Assert.Equal("bgm_enemy", bgm.clip.name);
        App.isEnemyExist = false; App.isStoryModeAnim = true; Host.Frame();
        Assert.Equal("bgm_story_home", bgm.clip.name);
        App.sceneName = "StoryModeScene"; Host.Frame();
        Assert.Equal("bgm_story", bgm.clip.name);
        App.isStoryModeAnim = false; App.sceneName = "HomeScene";
        File.WriteAllBytes(Path.Combine(dir, "bgm.wav"), new byte[] { 1, 2, 3 });
        SoundManager.instance.Play("bgm.wav", true);
        Host.Frames(2);
        // A clip file from the data folder plays as the music once it has loaded, and an enemy
        // still replaces it.
        Assert.Equal("bgm.wav", bgm.clip.name);
        App.isEnemyExist = true; Host.Frame();
        Assert.Equal("bgm_enemy", bgm.clip.name);
        App.isEnemyExist = false;

        File.WriteAllBytes(Path.Combine(dir, "se.wav"), new byte[] { 1, 2, 3 });
        SoundManager.instance.Play("se.wav", false);
        SoundManager.instance.Play("missing.wav", false);
        Host.Frame();
        var all = (AudioSource[])typeof(SoundManager).GetField("SEsources", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(SoundManager.instance);
        // A missing file never gets a source, while the loaded one is playing.
        Assert.Equal(1, all.Count(a => a.isPlaying && a.clip.name == "se.wav"));
        Assert.DoesNotContain(all, a => a.clip != null && a.clip.name == "missing.wav");
        SoundManager.instance.Play("se.wav", false);
        // Playing the same effect again takes a second source and does not restart the first.
        Assert.Equal(2, all.Count(a => a.isPlaying && a.clip.name == "se.wav"));
        SoundManager.instance.StopSE();
        // StopSE also clears the clips from the sources, not just stops them.
        Assert.Equal(0, all.Count(a => a.clip != null && a.clip.name == "se.wav"));
    }

    [Fact]
    public void BannerStartsAndRaisesReceiveSuccessThroughTheJavaProxy()
    {
        Harness.log = new StringWriter();
        System.Console.SetOut(Harness.log);
        var banner = new IgawDisplayAd.Banner.Banner("spot1", IgawDisplayAd.Banner.Banner.GRAVITY_BOTTOM);
        // The banner is made through the Java proxy at creation, and its gravity goes through as
        // the number 1.
        Assert.Contains("[android] IgawDisplayAdUnityBanner.create spot1 1", Harness.log.ToString());
        int received = 0;
        banner.OnBannerAdReceiveSuccess += (s, e) => received++;
        banner.startBannerAd();
        Assert.Contains("[android] IgawDisplayAdUnityBanner.startBannerAd spot1", Harness.log.ToString());
        // Starting the banner raises the receive-success event once, on the same call.
        Assert.Equal(1, received);
    }

    [Fact]
    public void SmallDisplaysShowExpBoostTimeDamageNumbersAndConsole()
    {
        Home();
        User.chip = 0; Host.Frame();
        Assert.Equal("店でドラゴン育成マニュアルをGET!!", Text("ExpDisp"));
        User.chip = 10; Host.Frame();
        // With chips the hint is empty and its frame hidden.
        Assert.Equal("", Text("ExpDisp"));
        Assert.False(Get<SpriteRenderer>("ExpFrame").enabled);
        App.isExpBoost = true; App.expBoostTimer = 125; Host.Frame();
        // 125 seconds shows as 02:05.
        Assert.Equal("経験値2倍\nあと02:05", Text("ExpDisp"));
        Assert.True(Get<SpriteRenderer>("ExpBoostEffect").enabled);
        App.expBoostTimer = 0;
        Assert.True(Host.RunUntil(() => !App.isExpBoost, 40));

        App.boostTimer = 125.7f; Host.Frame();
        // 125.7 seconds is cut to whole seconds, 02:05, and the boost bar is given its 60-pixel
        // height.
        Assert.Equal("ブースト残り時間02:05!!", Text("text_boosttime"));
        Assert.Equal(60f, Get<LayoutElement>("BoostTime").minHeight);
        App.boostTimer = 0; Host.Frame();
        Assert.Equal("", Text("text_boosttime"));

        DamageDisp.instance.Init("-12", Vector3.zero);
        Transform slot = DamageDisp.instance.transform.Cast<Transform>().First(t => t.gameObject.activeSelf);
        // One child per character of "-12".
        Assert.Equal(3, slot.childCount);
        Assert.Equal(1, DamageDisp.cnt);
        Assert.True(Host.RunUntil(() => DamageDisp.cnt == 0, 80));
        Assert.False(slot.gameObject.activeSelf);
        DamageDisp first = DamageDisp.instance;
        new GameObject("DamageDisp2").AddComponent<DamageDisp>().prefab = first.prefab; // a second one starts while a number shows
        // A second DamageDisp made while a number shows does not take over instance. Reusing the
        // slot for "-5" leaves two children, 24 apart, ending at 0.
        first.Init("-5", Vector3.zero); // the slot is reused for fewer digits
        Host.Frame();
        Assert.Same(first, DamageDisp.instance);
        Assert.True(first != null && slot.gameObject.activeSelf);
        Assert.Equal(new[] { -24f, 0f }, slot.Cast<Transform>().Select(t => t.localPosition.x));
        Assert.True(Host.RunUntil(() => DamageDisp.cnt == 0, 80));
        Assert.Empty(Host.errors);

        Host.Frames(62);
        // After 62 more frames the console has printed its average frame rate and resume line.
        Assert.Contains("FPS ave", Text("Console"));
        Assert.Contains("resume:", Text("Console"));
    }
}
