/*
 * Checks App's production totals and enemy log, then CameraUtility's letterboxed viewport and
 * scene jumps. No game is started: each test sets the static fields it reads first. The camera
 * test puts the 640x960 screen back when it ends.
 */
using System;
using UnityEngine;
using VelriNex;
using Xunit;

public class CoreTests
{
    [Fact]
    public void AddProdCapsAtGoalAndRegistEnemyKeepsNewestFirst()
    {
        // 90 + 20 is 110: prod is held at the goal of 100, highProd keeps the uncapped 110 and
        // ruikeiProd adds the full 20.
        App.gageGoal = 100; App.prod = 90; App.highProd = 0; App.ruikeiProd = 0;
        App.AddProd(20);
        Assert.Equal(100m, App.prod);
        Assert.Equal(110m, App.highProd);
        Assert.Equal(20m, App.ruikeiProd);
        App.SubProd(-150);
        Assert.Equal(0m, App.prod);

        App.enemyLog = new string[4, 4];
        App.isEnemyExist = false;
        // Five entries go into a four-row log and each new one lands in row 0, so the first entry
        // is pushed out; only the fifth has the status that sets isEnemyExist.
        for (int i = 1; i <= 5; i++) App.RegistEnemy(i, i == 5 ? "出現中" : "撃退", "" + i, "t" + i);
        Assert.Equal(new[] { "5", "4", "3", "2" }, new[] { App.enemyLog[0, 0], App.enemyLog[1, 0], App.enemyLog[2, 0], App.enemyLog[3, 0] });
        Assert.True(App.isEnemyExist);
        Assert.Equal(5, App.enemyID);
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
        // 1620 of the 1920 pixels keeps the 1080 width at the 640x960 ratio, and y centres that
        // band: (1 - 0.84375) / 2 = 0.078125.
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
