/*
 * These tests boot the game through Harness and step it frame by frame with Host, checking how it
 * behaves with and without the server. They cover first-run boot, event-CG archive download and
 * resume, table caching, story playback, chip sync and the settling of attacks over a pause.
 * PathProxy narrows which server paths answer, so a single download or every call but the time
 * request can be made to fail. Harness.Online and Harness.Start restore full access and reboot the
 * game, and a later run sees the files the earlier one left.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using UnityEngine;
using VelriNex;
using Xunit;

/// <summary>The jobs that rest on the server: boot, event-CG download, tables, stories, chips and background settling.</summary>
public class ServerJobTests
{
    /// <summary>Boots a first run and waits until story 1 plays and the game's objects have started.</summary>
    static string Home()
    {
        string dir = Harness.Boot();
        // A first run starts in story 1 rather than the home scene. The wait of 600 is longer than
        // the others because the whole boot and loading pass happen inside it.
        Assert.True(Host.RunUntil(() => App.sceneName == "StoryModeScene", 600));
        Host.Frames(2);
        return dir;
    }

    /// <summary>
    /// Each child of StoryContents is one shown story row, so tests count rows to see whether a
    /// command ran or is still waiting for input.
    /// </summary>
    static int Rows() { return GameObject.Find("StoryContents").transform.childCount; }

    /// <summary>Lets through to the server stand-in only the paths asked for; the other requests fail.</summary>
    class PathProxy : IWebProxy
    {
        readonly Uri server;
        readonly Func<string, bool> through;
        /// <summary>
        /// Harness.Online is called before the default proxy's address is read, because that
        /// address is the server that allowed paths are sent to.
        /// </summary>
        public PathProxy(Func<string, bool> through) { Harness.Online(); server = ((WebProxy)WebRequest.DefaultWebProxy).Address; this.through = through; }
        public ICredentials Credentials { get; set; }
        public Uri GetProxy(Uri u) { return new Uri(through(u.AbsolutePath) ? server.ToString() : "http://127.0.0.1:1"); }
        public bool IsBypassed(Uri u) { return false; }
    }

    [Fact]
    public void BootBindsSettingsShowsTheGameAndFadesTheTitle()
    {
        // Boot runs at a square 960×960 resolution, and the resolution is switched afterwards. The
        // checks below therefore see the viewport computed at boot: 640/960 gives a width of 2/3,
        // and (960 − 640)/2/960 gives an offset of 1/6.
        Screen.SetResolution(960, 960, true);
        string dir = Harness.Boot();
        Screen.SetResolution(640, 960, true);
        Assert.Equal(1f / 6, Camera.main.rect.x, 4); // the square screen is pillarboxed to 640:960
        Assert.Equal(2f / 3, Camera.main.rect.width, 4);
        // The systems object stays inactive until initialisation finishes, then it and the game
        // contents are switched on together.
        Assert.False(ServerManager.instance.Systems.activeSelf);
        Assert.True(Host.RunUntil(() => App.isInit, 100));
        Assert.Equal("1", Server.GetBind("admode"));
        Assert.True(ServerManager.instance.Systems.activeSelf && ServerManager.instance.GameContents.activeSelf);
        Assert.True(Host.RunUntil(() => File.Exists(Path.Combine(dir, "share_icon.png")), 100));
        Assert.True(Directory.Exists(Path.Combine(dir, "Img")) && Directory.Exists(Path.Combine(dir, "zip")));
        Assert.NotNull(GameObject.Find("Splash"));
        Assert.True(Host.RunUntil(() => GameObject.Find("Splash") == null, 100));
    }

    [Fact]
    public void LoadingSceneFetchesTheSplitEventCgJoinsAndUnzipsItAndAPartThatFailedOnTheNextStart()
    {
        // Only part 2 of the split eventcg_0 archive is blocked. Parts 1 and 3 still arrive, and
        // joining the incomplete set fails with "Failed UnZIP".
        string dir = Harness.Boot(true, null, new PathProxy(p => !p.EndsWith("eventcg_0_2.downloadfile")));
        Assert.True(Host.RunUntil(() => App.isLoadingAnim, 100));
        Assert.True(Host.RunUntil(() => !App.isLoadingAnim, 300));
        Assert.Contains("Failed UnZIP", Harness.log.ToString());
        Assert.Contains("eventcg_0_3.downloadfile 200", Harness.log.ToString());
        Assert.Contains("eventcg_0_1.downloadfile 200", Harness.log.ToString());

        // After the restart, the log no longer holds part 1's line, so the last two checks show
        // that only the missing part was requested and that the parts already stored were reused.
        Harness.Online();
        Harness.Start();
        Assert.True(Host.RunUntil(() => !App.isLoadingAnim && App.sceneName != "LoadingScene", 300));
        Assert.True(File.Exists(Path.Combine(dir, "eventcg_0/eventCG_0_1.png")));
        // Once the archive is joined and unpacked, no part files remain in the zip folder.
        Assert.Empty(Directory.GetFiles(Path.Combine(dir, "zip"), "*.downloadfile"));
        Assert.Contains("eventcg_0_2.downloadfile 200", Harness.log.ToString());
        Assert.DoesNotContain("eventcg_0_1.downloadfile", Harness.log.ToString());
    }

    [Fact]
    public void AnEventCgAlreadyUnpackedOrDownloadedIsNotFetchedAgain()
    {
        // This boot starts with eventcg_0 already unpacked, so the loading pass makes no download
        // request at all.
        string dir = Harness.Boot(true, "eventcg_0");
        Assert.True(Host.RunUntil(() => App.isLoadingAnim, 100));
        Assert.True(Host.RunUntil(() => !App.isLoadingAnim, 300));
        Assert.DoesNotContain("downloadfile", Harness.log.ToString());

        // A zip written straight into the zip folder counts as already downloaded. Download then
        // returns true and unpacks it without any request for eventcg_1.
        using (var zip = new System.IO.Compression.ZipArchive(File.Create(Path.Combine(dir, "zip/eventcg_1.zip")), System.IO.Compression.ZipArchiveMode.Create))
            zip.CreateEntry("eventcg_1/eventCG_1_1.png");
        Assert.True(ServerManager.instance.Download(Server.APP_ROOT + "/zip/eventcg_1/eventcg_1", "eventcg_1.zip", "zip", 10f));
        Assert.True(File.Exists(Path.Combine(dir, "eventcg_1/eventCG_1_1.png")));
        Assert.DoesNotContain("eventcg_1", Harness.log.ToString());
    }

    [Fact]
    public void TablesAndSerifsComeFromTheServerAndAreCached()
    {
        string dir = Home();
        // Each of the seven tables is fetched once with status 200 and also written under la_JP in
        // the data folder.
        foreach (string t in new[] { "tableItem", "tableProd", "tableGoal", "tableEnemy", "tableSimplePopup", "tableLevelDesign", "tableSubStory" })
        {
            Assert.Contains("GET /spapp/zombiegirlAndroid/la_JP/" + t + ".txt 200", Harness.log.ToString());
            Assert.True(File.Exists(Path.Combine(dir, "la_JP/" + t + ".txt")), t);
        }
        for (int i = 1; i <= 10; i++) Assert.True(File.Exists(Path.Combine(dir, "la_JP/serif/stage" + i + ".txt")));
        Assert.Equal(5, App.item.Length);
        // These values come from the fetched tables: five item rows, and column 9 of the first
        // level-design row.
        Assert.Equal(60f, App.levelDesign[0][9]);
    }

    [Fact]
    public void WithoutTheServerSettingsAreEmptyAndTablesComeFromResources()
    {
        // Passing false boots without the server. The tenth serif being loaded marks the end of
        // table loading from Resources, and nothing is cached to disk.
        string dir = Harness.Boot(false);
        Assert.True(Host.RunUntil(() => App.serifs != null && App.serifs[9] != null, 300));
        Assert.True(App.isInit && ServerManager.instance.GameContents.activeSelf);
        Assert.Equal("", Server.GetBind("admode"));
        Assert.Equal(5, App.item.Length);
        Assert.False(File.Exists(Path.Combine(dir, "la_JP/tableItem.txt")));
        Assert.True(Host.RunUntil(() => App.sceneName == "HomeScene" && GameObject.Find("HomeScene") != null, 100));
    }

    [Fact]
    public void StoryOnePlaysEveryCommandWaitsForClickAndNameThenGoesBack()
    {
        Home();
        // The first command shows two rows and then waits for a click. Five extra frames add no
        // rows, which proves the story pauses there.
        Assert.True(Host.RunUntil(() => App.isInputWait, 100));
        Assert.True(App.isStoryModeAnim);
        Assert.Equal(2, Rows());
        Host.Frames(5);
        Assert.Equal(2, Rows());
        Assert.Contains("bg_stage [bg_story]", Host.Screen());

        Host.Click("StoryContents");
        Assert.True(Host.RunUntil(() => GameObject.Find("InputRow") != null, 100));
        Assert.Contains("chara [story1_chara]", Host.Screen());
        Assert.Contains("fukidasi1 \"あなたの名前を教えて。\"", Host.Screen());
        Host.Frames(5);
        Assert.True(App.isInputWait);
        // While the name is being asked, this click is ignored: the wait flag stays set until text
        // is typed into InputRow.
        Host.Click("StoryContents"); // a click while the name is asked
        Host.TypeText("InputRow", "Hana");
        Assert.Equal("Hana", App.username);
        Assert.False(App.isInputWait);

        Assert.True(Host.RunUntil(() => App.isInputWait, 100));
        Host.Frames(5);
        Assert.True(App.isInputWait);
        Assert.DoesNotContain("[story1_chara]", Host.Screen());
        // After the name is entered the character leaves, and the greeting row is built with the
        // typed name. A final click ends the story and returns to HomeScene.
        Assert.Equal(4, Rows());
        Assert.Contains("\"Hanaさん、これからよろしくね。\"", Host.Screen());
        Host.Click("StoryContents");
        Assert.True(Host.RunUntil(() => !App.isStoryModeAnim, 100));
        Assert.Equal("HomeScene", App.sceneName);
    }

    [Fact]
    public void StoryElevenEndChainsToStoryTwelve()
    {
        Home();
        StoryController.instance.StoryEnd();
        // Ending the story and then clicking while nothing waits must not throw. Click still
        // reports that the click landed.
        Assert.True(Host.Click("StoryContents")); // a stray click while nothing waits
        StoryController.instance.StoryInit(11);
        Assert.True(Host.RunUntil(() => App.isInputWait && Host.Screen().Contains("第11話"), 100));
        Host.Frames(5);
        // Story 12 does not start when story 11 reaches its end. It starts only after the click,
        // and then it keeps the story scene and the animation flag.
        Assert.DoesNotContain("第12話", Host.Screen());
        Host.Click("StoryContents");
        Assert.True(Host.RunUntil(() => Host.Screen().Contains("第12話"), 100));
        Assert.Equal(12, App.selectStoryID);
        Assert.True(App.isStoryModeAnim);
        Assert.Equal("StoryModeScene", App.sceneName);
    }

    [Fact]
    public void ChipsMoveBothWaysThroughTheServer()
    {
        Home();
        User.chip = 30;
        ServerManager.instance.StartCoroutine(ServerManager.instance.LocalToServer());
        // The popup's close-button script starts during the sync's wait, and the upload must still
        // finish with all 30 chips on the server.
        Util.CreateSimplePop("boost"); // its close button's mini script starts while the sync waits
        Host.Frames(30);
        Assert.Equal(30, Harness.ServerChips());
        bool? paid = null;
        // Spending 10 of 30 chips reports true to the callback and leaves 20 on the server.
        Harness.Sync(ServerManager.instance.SubChip(b => paid = b, 10));
        Assert.True(paid);
        Assert.Equal(20, Harness.ServerChips());
    }

    [Fact]
    public void SubChipRefusesWhenShort()
    {
        Home();
        User.chip = 5;
        Harness.Sync(ServerManager.instance.LocalToServer());
        bool? paid = null;
        // With 5 chips a cost of 10 is refused, and the local count is left at 5.
        Harness.Sync(ServerManager.instance.SubChip(b => paid = b, 10));
        Assert.False(paid);
        Assert.Equal(5, User.chip);
    }

    [Fact]
    public void ServerFailuresAtBootShowTheErrorDialogAndLeaveTheSyncUnlocked()
    {
        // Only the time request reaches the server. Every other boot call fails, yet
        // initialisation still completes and the sync lock is released.
        Harness.Boot(true, null, new PathProxy(p => p.StartsWith("/spapp/time")));
        Assert.True(Host.RunUntil(() => App.isInit, 100));
        Assert.False(ServerManager.isLock);
        Assert.Contains("[dialog] " + App.Rep(App.GetLang("server_error_title")), Harness.log.ToString());
        // One error dialog comes from the failed chip sync and one from the failed settings
        // download.
        Assert.Equal(2, DialogManager.instance.transform.childCount); // the chip sync's and the settings download's
        Assert.Empty(Host.errors);

        // A buy whose upload fails is refused and refunded; tap points whose upload fails wait for the next one.
        User.chip = 20; App.stockTapPoints = 5;
        bool? paid = null;
        Harness.Sync(ServerManager.instance.SubChip(b => paid = b, 10));
        Assert.False(paid);
        Assert.Equal(20, User.chip);
        Assert.Equal(5, App.stockTapPoints);
        Harness.Online();
        Harness.Sync(ServerManager.instance.LocalToServer());
        // Once back online, the next sync uploads the 20 chips plus the 5 stored tap points,
        // giving 25.
        Assert.Equal(25, Harness.ServerChips());
    }

    [Fact]
    public void PauseSchedulesAlertsAndResumeSettlesAttacksWeaponsFirst()
    {
        Home();
        // Two weapons and 1000 prod go into the pause, and one attack was logged before it.
        App.itemNum[App.WEAPON_INDEX] = 2; App.prod = 1000m;
        App.RegistEnemy(0, "被害なし", "0", "01/01 00:00"); // logged before the pause
        UserDataManager.AppToUser();
        Host.Pause();
        // The weapon count of 2 appears among the scheduled alerts: one alert repeats every 60 s,
        // one fires at 60 s and 120 s, and one starts at 180 s.
        Assert.Contains("[notification] 1 in 60s, every 60s", Harness.log.ToString());
        Assert.Contains("[notification] 2 in 60s", Harness.log.ToString());
        Assert.Contains("[notification] 2 in 120s", Harness.log.ToString());
        Assert.Contains("[notification] 3 in 180s, every 60s", Harness.log.ToString());

        // Backdating the resume timer by 185 s covers three full 60 s intervals. The two weapons
        // absorb the first two attacks, logged with damage 0, and the third costs 300, taking prod
        // from 1000 to 700. The attack from before the pause moves down to row 3.
        App.resumeTimer = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 185;
        Host.Resume();
        Assert.True(Host.RunUntil(() => App.itemNum[App.WEAPON_INDEX] == 0, 10));
        Assert.Equal(new[] { "-300", "0", "0", "0" }, new[] { App.enemyLog[0, 2], App.enemyLog[1, 2], App.enemyLog[2, 2], App.enemyLog[3, 2] });
        Assert.Equal("被害なし", App.enemyLog[1, 1]);
        Assert.Equal("01/01 00:00", App.enemyLog[3, 3]);
        // Each settled attack is logged at its own interval after the pause, the newest not later than now.
        Func<int, DateTime> at = row => DateTime.ParseExact(App.enemyLog[row, 3], "MM/dd HH:mm", null);
        Assert.Equal(new[] { 1d, 1d }, new[] { (at(0) - at(1)).TotalMinutes, (at(1) - at(2)).TotalMinutes });
        Assert.True(at(0) <= DateTime.Now);
        Assert.Equal(700m, App.prod);
    }

    [Fact]
    public void NothingIsScheduledBeforeTheFirstSaveNorSettledWithinAnInterval()
    {
        Home();
        App.itemNum[App.WEAPON_INDEX] = 1;
        UserDataManager.AppToUser();
        // Ten seconds is less than one interval, so nothing is settled and no log row is written.
        App.resumeTimer = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 10;
        Host.Resume();
        Host.Frames(3);
        Assert.Equal(1, App.itemNum[App.WEAPON_INDEX]);
        Assert.Null(App.enemyLog[0, 0]);

        // Time spent playing is not settled. A pause followed at once by a resume finds no elapsed
        // interval, so the weapon count stays at 1.
        App.resumeTimer = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 120; // two minutes of play since the server's time came
        Host.Frames(30 * 120);
        Host.Pause();
        Host.Resume();
        Host.Frames(3);
        Assert.Equal(1, App.itemNum[App.WEAPON_INDEX]);

        Harness.log.GetStringBuilder().Clear();
        // Without a saved resumeTimer, a pause schedules no alerts.
        User.DeleteData("resumeTimer");
        Host.Pause();
        Assert.DoesNotContain("[notification]", Harness.log.ToString());
    }
}
