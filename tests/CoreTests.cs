using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using VelriNex;
using Xunit;

public class CoreTests
{
    [Fact]
    public void SaveRoundTripRestoresAppState()
    {
        Harness.Fresh();
        User.Init();
        User.Set(new System.Collections.Generic.Dictionary<string, string>());
        App.stage = 3; App.prod = 12.5m; App.username = "tester"; App.gageGoal = 300;
        App.borrowNum = new int[2]; App.charaNum = new[] { 4, 5 }; App.charaCost = new decimal[2]; App.charaSpeed = new decimal[2];
        App.itemNum = new[] { 2, 0 }; App.itemLimit = new[] { 10, 1 }; App.itemCost = new[] { 100m, 50m };
        App.cntLookedStory = new int[12]; App.cntLookedStory[0] = 1; App.omoide = new[] { 0, -1 }; App.dailywork = new[] { 1, 0 };
        App.nowtapscreen = new[] { 0, 1, 2 };
        App.isAnnotation = new[] { new bool[4], new[] { true, false }, new bool[2], new bool[12] };
        App.enemyLog = new string[4, 4];
        App.RegistEnemy(0, "出現中", "-7", "12/01 10:00");
        UserDataManager.AppToUser();
        User.Save();

        App.stage = 1; App.prod = 0; App.username = ""; App.charaNum = null; App.itemNum = null; App.isAnnotation = null;
        App.enemyLog = new string[4, 4];
        User.Load();
        UserDataManager.UserToApp();

        Assert.Equal(3, App.stage);
        Assert.Equal(12.5m, App.prod);
        Assert.Equal("tester", App.username);
        Assert.Equal(new[] { 4, 5 }, App.charaNum);
        Assert.Equal(new[] { 2, 0 }, App.itemNum);
        Assert.Equal(new[] { 100m, 50m }, App.itemCost);
        Assert.Equal(new[] { 0, -1 }, App.omoide);
        Assert.True(App.isAnnotation[1][0]);
        Assert.Equal("-7", App.enemyLog[0, 2]);
    }

    [Fact]
    public void AddProdCapsAtGoalAndRegistEnemyKeepsNewestFirst()
    {
        App.gageGoal = 100; App.prod = 90; App.highProd = 0; App.ruikeiProd = 0;
        App.AddProd(20);
        Assert.Equal(100m, App.prod);
        Assert.Equal(110m, App.highProd);
        Assert.Equal(20m, App.ruikeiProd);
        App.SubProd(-150);
        Assert.Equal(0m, App.prod);

        App.enemyLog = new string[4, 4];
        App.isEnemyExist = false;
        for (int i = 1; i <= 5; i++) App.RegistEnemy(i, i == 5 ? "出現中" : "撃退", "" + i, "t" + i);
        Assert.Equal(new[] { "5", "4", "3", "2" }, new[] { App.enemyLog[0, 0], App.enemyLog[1, 0], App.enemyLog[2, 0], App.enemyLog[3, 0] });
        Assert.True(App.isEnemyExist);
        Assert.Equal(5, App.enemyID);
    }

    [Fact]
    public void SplitBase64PartsAreJoinedAndUnzippedIntoPersistentData()
    {
        string dir = Harness.Fresh();
        string zipDir = Path.Combine(dir, "zip");
        Directory.CreateDirectory(zipDir);
        var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            using (var w = new StreamWriter(zip.CreateEntry("eventcg_9/eventCG_9_1.png").Open())) w.Write("png");
        string b64 = Convert.ToBase64String(ms.ToArray());
        int half = b64.Length / 8 * 4;
        File.WriteAllText(Path.Combine(zipDir, "eventcg_9_1.downloadfile"), b64.Substring(0, half));
        File.WriteAllText(Path.Combine(zipDir, "eventcg_9_2.downloadfile"), b64.Substring(half));

        Zipper.UnZip(zipDir + "/eventcg_9.zip", 2);

        Assert.Equal("png", File.ReadAllText(Path.Combine(dir, "eventcg_9/eventCG_9_1.png")));
        Assert.False(File.Exists(Path.Combine(zipDir, "eventcg_9_1.downloadfile")));
    }

    [Fact]
    public void CameraLetterboxesAndMovesBetweenScenes()
    {
        Harness.Fresh();
        Screen.SetResolution(1080, 1920, true);
        CameraUtility.instance = null;
        var cam = new GameObject("MainCamera") { tag = "MainCamera" };
        cam.SetActive(false);
        var c = cam.AddComponent<Camera>();
        var follower = new GameObject("follow");
        follower.transform.position = new Vector3(0, 0, 5);
        cam.AddComponent<CameraUtility>().followObj = new[] { follower };
        cam.SetActive(true);
        Assert.Equal(0.84375f, c.rect.height, 4);
        Assert.Equal(0.078125f, c.rect.y, 4);

        App.sceneName = "HomeScene";
        CameraUtility.instance.SceneTrans("TapScene");
        Assert.Equal(new Vector3(1620, -2420, -15), cam.transform.position);
        Assert.Equal(new Vector3(1620, -2420, 5), follower.transform.position);
        CameraUtility.instance.BackTrans();
        Assert.Equal("HomeScene", App.sceneName);
        Assert.Equal(new Vector3(320, -480, -15), cam.transform.position);
        Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => CameraUtility.instance.SceneTrans("Nowhere"));
        Screen.SetResolution(640, 960, true);
    }
}
