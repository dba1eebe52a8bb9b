using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh data folder and an empty scene for each test; the server stand-in in-process.</summary>
public static class Harness
{
    static int port;

    public static string Fresh()
    {
        string dir = Path.Combine(Path.GetTempPath(), "zg-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Host.Reset();
        VelriNex.App.nowPopupObj = null;
        VelriNex.App.nowWindowObj = null;
        Offline();
        return dir;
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
}
