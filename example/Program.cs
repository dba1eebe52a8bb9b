/*
 * Drives the built scene from standard input: Main splits and echoes each line, Run maps the
 * command word and its argument count onto a Host or game call and returns a one-line result, and
 * a null result prints the usage text.
 */
using System;
using UnityEngine;
using VelriNex;

/// <summary>Builds the scene and plays it by the commands read from standard input, one a line.</summary>
public static class Program
{
    const string Usage = "usage: frames N | tap NAME | click NAME | type NAME TEXT | send NAME METHOD [ARG] | scene NAME | popup KEY | window PATH NAME | pause | resume | screen | quit";

    public static void Main()
    {
        Scene.Build();
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            // At most four parts, the last keeping the rest of the line, so "type Box hi there
            // you" gives rest "hi there you".
            string[] a = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) continue;
            System.Console.WriteLine("> " + line.Trim());
            try { System.Console.WriteLine(Run(a) ?? Usage); }
            catch (Exception e) { System.Console.WriteLine("failed: " + e); }
            // Any line starting with quit ends the loop, even one that matched no case; end of
            // input ends it without Host.Quit.
            if (a[0] == "quit") return;
        }
    }

    static string Run(string[] a)
    {
        string x = a.Length > 1 ? a[1] : null, y = a.Length > 2 ? a[2] : null, rest = a.Length > 2 ? string.Join(" ", a, 2, a.Length - 2) : null;
        // One word is matched as it is; otherwise /1 means one argument and /2 two or more, so
        // "pause x" matches nothing.
        switch (a.Length == 1 ? a[0] : a[0] + (y == null ? "/1" : "/2"))
        {
            case "frames/1": Host.Frames(int.Parse(x)); return "ok: frame " + Time.frameCount + ", " + Time.time.ToString("0.0") + " s";
            case "tap/1": return Host.Tap(x) ? "ok: tapped " + x : "no tap";
            case "click/1": return Host.Click(x) ? "ok: clicked " + x : "no click";
            case "type/2": return Host.TypeText(x, rest) ? "ok: typed " + rest : "no input field";
            case "send/2": return Host.Send(x, y, a.Length > 3 ? a[3] : null) ? "ok: sent " + y : "no send";
            case "scene/1": CameraUtility.instance.SceneTrans(x); return "ok: scene " + App.sceneName;
            case "popup/1": return Name(Util.CreateSimplePop(x));
            case "window/2": return Name(Util.CreateWindow(x, y));
            case "pause": Host.Pause(); return "ok: paused";
            case "resume": Host.Resume(); return "ok: resumed";
            case "screen": return Host.Screen();
            case "quit": Host.Quit(); return "ok: quit";
        }
        return null;
    }

    static string Name(GameObject g) { return g != null ? "ok: opened " + g.name : "nothing opened"; }
}
