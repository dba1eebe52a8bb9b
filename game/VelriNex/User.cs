/*
 * Stores the player's save data as an in-memory string dictionary backed by a key,value text file.
 * Init sets the screen resolution, frame rate, save path, device id and language. Load must come
 * after Init, because it reads the file at confPath into savedata. SetData and GetData change only
 * memory, and Save writes the whole dictionary back, replacing the file. Typed GetData overloads
 * parse stored strings and give default values on missing or bad entries.
 */
using UnityEngine;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System;

namespace VelriNex
{
    public static class User
    {
        /// <summary>
        /// Load and Set replace this instance instead of clearing it, so references from an earlier
        /// CheckData call keep pointing at the old data.
        /// </summary>
        private static Dictionary<string, string> savedata = new Dictionary<string, string>();

        public static int chip = 0;

        public static string confPath = string.Empty;
        public static string uid = string.Empty;
        public static string language = string.Empty;

        /// <summary>
        /// ユーザー情報を初期化
        /// </summary>
        public static void Init()
        {
            //画面サイズの変更
            float scale = 1024f / Screen.height;

            // The height is capped at 1024 while keeping the aspect ratio. For example, 1080x1920
            // gives scale 0.533 and becomes 576x1024, while screens 1024 tall or less are left
            // unchanged.
            if (scale > 1)
                scale = 1;

            int _w = (int)(Screen.width * scale);
            int _h = (int)(Screen.height * scale);
            Screen.SetResolution(_w, _h, true, 15);

            //FPSを30固定に
            QualitySettings.vSyncCount = 0;
            // vSyncCount is set to 0 on the line above because Unity ignores targetFrameRate while
            // vSync is on.
            Application.targetFrameRate = App.MAX_FPS;
            confPath = Application.persistentDataPath + "/savedata.txt";

            chip = 0;
            uid = SystemInfo.deviceUniqueIdentifier;
            language = Application.systemLanguage.ToString();
        }

        /// <summary>
        /// Init must run first: while confPath is still empty, File.Exists returns false and
        /// WriteAllText throws.
        /// </summary>
        public static void Load()
        {
            if (!File.Exists(confPath))
            {
                File.WriteAllText(confPath, string.Empty);
            }

            string txt = File.ReadAllText(confPath);

            savedata = new Dictionary<string, string>();

            string[] lineArray = txt.Replace("\r", string.Empty).Split("\n" [0]);

            foreach (string lineStr in lineArray)
            {
                // Save writes key,value lines without escaping, so values must not contain
                // newlines; a value keeps any commas after the first.
                string[] sliceArray = lineStr.Split(new char[] { ',' }, 2);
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
                // For repeated keys the first line wins.
                if (savedata.ContainsKey(key))
                {
                    Debug.Log("Failed SetBind duplicate:" + key);
                    continue;
                }
                savedata.Add(key, sliceArray [1]);
            }
        }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var data in savedata)
            {
                // AppendLine adds Environment.NewLine, and Load strips "\r" before splitting, so
                // files written on any platform read back the same way.
                sb.AppendLine(data.Key + "," + data.Value);
            }
            File.WriteAllText(confPath, sb.ToString());
        }

        public static void SetData(string key, string val)
        {
            if (savedata.ContainsKey(key))
            {
                savedata [key] = val;
            }
            else
            {
                savedata.Add(key, val);
            }
        }

        public static string GetData(string key)
        {
            if (savedata.ContainsKey(key))
            {
                return savedata [key];
            }

            Debug.Log("Failed GetData : " + key);

            return string.Empty;
        }

        /// <summary>
        /// This returns the live dictionary, not a copy; Rep enumerates it, so changing save data
        /// during that loop would throw.
        /// </summary>
        public static Dictionary<string, string> CheckData()
        {
            return savedata;
        }

        public static void DeleteData(string key)
        {
            if (savedata.ContainsKey(key))
            { 
                Debug.Log("remove : " + key);
                savedata.Remove(key);
            }
        }
        /// <summary>
        /// A string argument picks the non-generic overload. Other values are stored through
        /// ToString, so a bool is saved as "True" or "False", which the bool GetData expects.
        /// </summary>
        public static void SetData<T>(string key, T val)
        {
            // Null is stored as an empty string, and the indexer adds the key if it is absent.
            if (val == null)
            {
                savedata [key] = string.Empty;
                return;
            }
            
            if (savedata.ContainsKey(key))
            {
                savedata [key] = val.ToString();
            }
            else
            {
                savedata.Add(key, val.ToString());
            }
        }

        public static bool IsUserData(string key)
        {
            return savedata.ContainsKey(key);
        }

        public static void GetData(string key, out long dest)
        {
            if (savedata.ContainsKey(key))
            {
                // TryParse sets dest to 0 on failure, so a missing or malformed entry reads as 0,
                // the same as the empty-string call below.
                long.TryParse(savedata [key], out dest);
            }
            else
            {
                long.TryParse(string.Empty, out dest);
            }
        }
        public static void GetData(string key, out int dest)
        {
            if (savedata.ContainsKey(key))
            {
                int.TryParse(savedata [key], out dest);
            }
            else
            {
                int.TryParse(string.Empty, out dest);
            }
        }

        /// <summary>
        /// Parsing uses the current culture, as ToString did in SetData, so decimal and float
        /// values round-trip only while the culture stays the same.
        /// </summary>
        public static void GetData(string key, out decimal dest)
        {
            if (savedata.ContainsKey(key))
            {
                decimal.TryParse(savedata [key], out dest);
            }
            else
            {
                decimal.TryParse(string.Empty, out dest);
            }
        }

        public static void GetData(string key, out float dest)
        {
            if (savedata.ContainsKey(key))
            {
                float.TryParse(savedata [key], out dest);
            }
            else
            {
                float.TryParse(string.Empty, out dest);
            }
        }

        public static void GetData(string key, out bool dest)
        {
            if (savedata.ContainsKey(key))
            {
                // The comparison is case-sensitive: only "True" reads as true, and "true" or "1"
                // read as false.
                if (savedata [key] == "True")
                    dest = true;
                else
                    dest = false;
            }
            else
            {
                dest = false;
            }
        }

        public static void GetData(string key, out string dest)
        {
            if (savedata.ContainsKey(key))
            {
                dest = savedata [key];
            }
            else
            {
                dest = string.Empty;
            }
        }

        /// <summary>
        /// The caller's dictionary becomes the save data itself, so the caller's later edits to it
        /// change what Save writes.
        /// </summary>
        public static void Set(Dictionary<string,string> dic){
            savedata=dic;
        }
    }
}
