// Stand-in for the game's HTTP server (time, settings download, chip sync, content files), answering proxied requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public static class GameServer
{
    const string AppRoot = "/spapp/zombiegirlAndroid/";
    static readonly Dictionary<string, int> chips = new Dictionary<string, int>();
    static HttpListener listener;

    public static void Main()
    {
        int port;
        if (!int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port)) port = 8080;
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        Start(port, Path.Combine(dir, "content"), Path.Combine(dir, "Resources"));
        Console.WriteLine("listening on 127.0.0.1:" + port);
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int port, string contentRoot, string resourcesRoot)
    {
        var l = new HttpListener();
        try { l.Prefixes.Add("http://*:" + port + "/"); l.Start(); }
        catch (HttpListenerException)
        {
            l = new HttpListener();
            l.Prefixes.Add("http://127.0.0.1:" + port + "/");
            l.Start();
        }
        listener = l;
        new Thread(() =>
        {
            while (l.IsListening)
            {
                HttpListenerContext c;
                try { c = l.GetContext(); } catch (Exception) { break; }
                ThreadPool.QueueUserWorkItem(_ => Handle(c, contentRoot, resourcesRoot));
            }
        }) { IsBackground = true }.Start();
        return l;
    }

    public static void Stop()
    {
        if (listener != null) listener.Close();
        listener = null;
    }

    static void Handle(HttpListenerContext c, string contentRoot, string resourcesRoot)
    {
        string path = Uri.UnescapeDataString(c.Request.Url.AbsolutePath);
        var form = ReadForm(c.Request);
        string text = null, file = null;
        string uid;
        form.TryGetValue("uid", out uid);
        uid = uid ?? string.Empty;
        if (path == "/spapp/time.php")
            text = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        else if (path == "/spapp/time_format.php")
            text = DateTime.Now.ToString("yyyyMMddHHmmss");
        else if (path == "/spapp/download.php")
            file = Path.Combine(contentRoot, form.ContainsKey("filename") ? form["filename"] : string.Empty);
        else if (path == AppRoot + "server_to_local.php")
            lock (chips) text = (chips.ContainsKey(uid) ? chips[uid] : 0).ToString();
        else if (path == AppRoot + "local_to_server.php")
        {
            int chip;
            int.TryParse(form.ContainsKey("chip") ? form["chip"] : string.Empty, out chip);
            lock (chips) chips[uid] = chip;
            text = "OK";
        }
        else if (path.StartsWith(AppRoot))
        {
            string rest = path.Substring(AppRoot.Length);
            file = Path.Combine(contentRoot, rest);
            if (!File.Exists(file) && (rest.StartsWith("la_JP/") || rest.StartsWith("la_EN/")))
                file = Path.Combine(resourcesRoot, rest);
        }
        byte[] body = text != null ? Encoding.UTF8.GetBytes(text) : file != null && File.Exists(file) ? File.ReadAllBytes(file) : null;
        c.Response.StatusCode = body != null ? 200 : 404;
        Console.WriteLine(c.Request.HttpMethod + " " + path + " " + c.Response.StatusCode);
        body = body ?? Encoding.UTF8.GetBytes("Not Found");
        c.Response.ContentLength64 = body.Length;
        c.Response.OutputStream.Write(body, 0, body.Length);
        c.Response.Close();
    }

    static Dictionary<string, string> ReadForm(HttpListenerRequest r)
    {
        var form = new Dictionary<string, string>();
        if (!r.HasEntityBody) return form;
        string s;
        using (var reader = new StreamReader(r.InputStream, Encoding.UTF8)) s = reader.ReadToEnd();
        foreach (string pair in s.Split('&'))
        {
            int i = pair.IndexOf('=');
            if (i > 0) form[Unescape(pair.Substring(0, i))] = Unescape(pair.Substring(i + 1));
        }
        return form;
    }

    static string Unescape(string s)
    {
        return Uri.UnescapeDataString(s.Replace('+', ' '));
    }
}
