using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using VelriNex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh data folder and an empty scene for each test; the server stand-in in-process.</summary>
public static class Harness
{
    static int port;

    /// <summary>What the game printed since the last start.</summary>
    public static StringWriter log;

    /// <summary>Read by a test while the server stand-in's threads print to it.</summary>
    class Log : StringWriter
    {
        public override void Write(char value) { lock (this) base.Write(value); }
        public override void Write(string value) { lock (this) base.Write(value); }
        public override void Write(char[] buffer, int index, int count) { lock (this) base.Write(buffer, index, count); }
        public override string ToString() { lock (this) return base.ToString(); }
    }

    public static string Fresh()
    {
        string dir = Path.Combine(Path.GetTempPath(), "zg-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Reset();
        Offline();
        return Application.persistentDataPath;
    }

    static void Reset()
    {
        Host.Reset();
        App.nowPopupObj = null; App.nowWindowObj = null; App.isInit = false;
    }

    /// <summary>Every request of the game is refused, as with no network.</summary>
    public static void Offline() { WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1"); }

    /// <summary>The game's requests reach the server stand-in (started once, on a free port).</summary>
    public static void Online()
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            GameServer.Start(port, Path.Combine(bin, "content"), Path.Combine(bin, "Resources"));
        }
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
    }

    /// <summary>A fresh start of the whole scene (a folder may be made first), the server up or not or behind a proxy, the printed lines kept.</summary>
    public static string Boot(bool online = true, string folder = null, IWebProxy proxy = null)
    {
        string dir = Fresh();
        if (folder != null) Directory.CreateDirectory(Path.Combine(dir, folder));
        if (online) Online();
        if (proxy != null) WebRequest.DefaultWebProxy = proxy;
        Start();
        return dir;
    }

    /// <summary>A start of the whole scene on the current data folder, as after the app was closed, the printed lines kept.</summary>
    public static void Start()
    {
        Reset();
        log = new Log();
        System.Console.SetOut(log);
        App.isLoadingAnim = false; App.isStoryModeAnim = false; App.isFinish = false;
        App.sceneName = "LoadingScene"; App.selectStoryID = 0; App.isMesBoxClick = false; App.isInputWait = false;
        App.resumeTimer = 0; App.oldResumeTimer = 0; App.enemyLog = new string[4, 4]; App.username = "";
        App.item = null; App.serifs = null; App.isEnemyExist = false; App.showingSerifNum = 0;
        App.boostTimer = 0; App.socialSpreadTimer = 0; App.timerEnemyDwell = 0; App.enemyDamageSum = 0;
        App.isExpBoost = false; App.postboostMode = 0; App.isPostBoost = false; App.stockTapPoints = 0; App.tapGage = 0; App.touchPower = 1;
        Scene.Build();
    }

    /// <summary>Runs one of the game's coroutines on ServerManager to its end.</summary>
    public static void Sync(IEnumerator routine)
    {
        bool done = false;
        ServerManager.instance.StartCoroutine(Then(routine, () => done = true));
        Assert.True(Host.RunUntil(() => done, 300));
    }
    /// <summary>The chips the server holds for this device, read through the game's ServerToLocal.</summary>
    public static int ServerChips()
    {
        User.chip = 0;
        Sync(ServerManager.instance.ServerToLocal());
        return User.chip;
    }
    static IEnumerator Then(IEnumerator routine, Action after) { yield return routine; after(); }
}
