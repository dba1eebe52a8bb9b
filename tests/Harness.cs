using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh data folder and an empty scene for each test.</summary>
public static class Harness
{
    public static string Fresh()
    {
        string dir = Path.Combine(Path.GetTempPath(), "zg-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Host.Reset();
        VelriNex.App.nowPopupObj = null;
        VelriNex.App.nowWindowObj = null;
        return dir;
    }
}
