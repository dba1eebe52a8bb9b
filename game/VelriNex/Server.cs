/*
 * Holds server URL constants and reads a local key/value settings file. SetBind needs
 * App.confPath, which App.Init sets, and fills the bind table; GetBind then reads from it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

namespace VelriNex
{
    public static class Server
    {
        public static string SERVER_ROOT = "http://app-server.example/spapp";

        /// <summary>
        /// 自サーバーに.phpおいて運用する場合はここで定義
        /// </summary>
        public static string AMS_UPLOAD = SERVER_ROOT + "/upload.php";
        /// <summary>
        /// Static initializers run once, in text order, so these paths take SERVER_ROOT's initial
        /// value; changing SERVER_ROOT later does not update them.
        /// </summary>
        public static string AMS_DOWNLOAD = SERVER_ROOT + "/download.php";
        public static string AMS_TIME = SERVER_ROOT + "/time.php";
        public static string AMS_TIMEFORMAT = SERVER_ROOT + "/time_format.php";

        public static string APP_ROOT = "http://app-server.example/spapp/zombiegirlAndroid";

        public static string AMS_LOCAL_TO_SERVER = APP_ROOT + "/local_to_server.php";
        public static string AMS_SERVER_TO_LOCAL = APP_ROOT + "/server_to_local.php";

        private static Dictionary<string, string> bind;

        /// <summary>
        /// 設定ファイルを読み込む
        /// </summary>
        public static void SetBind()
        {
            // A missing file is created empty, so the first run gives an empty table instead of an
            // exception.
            if (!File.Exists(App.confPath))
            {
                File.WriteAllText(App.confPath, string.Empty);
            }

            string txt = File.ReadAllText(App.confPath);

            bind = new Dictionary<string, string>();

            string[] lineArray = txt.Replace("\r", string.Empty).Split("\n" [0]);
            foreach (string lineStr in lineArray)
            {
                // Only the second comma field becomes the value, so "a,b,c" stores "b".
                string[] sliceArray = lineStr.Split("," [0]);
                string key = sliceArray [0];
                if (key == string.Empty)
                {
                    continue;
                }
                if (sliceArray.Length < 2)
                {
                    Debug.Log("Failed SetBind length:" + key);
                    continue;
                }
                // For repeated keys the first line wins and later ones are logged and skipped.
                if (bind.ContainsKey(key))
                {
                    Debug.Log("Failed SetBind duplicate:" + key);
                    continue;
                }
                bind.Add(key, sliceArray [1]);
            }
        }

        /// <summary>
        /// bindから、指定したkeyのデータを取得する
        /// </summary>
        /// <param name="key">Key</param>
        public static string GetBind(string key)
        {
            // Before SetBind runs, every key reads as empty, without a log line.
            if (bind == null)
            {
                return string.Empty;
            }

            if (bind.ContainsKey(key))
            {
                return bind [key];
            }

            Debug.Log("Failed GetBind : " + key);

            return string.Empty;
        }
    }
}
