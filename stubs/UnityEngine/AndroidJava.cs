// Stand-in for Unity's Java bridge on an Android device: com.tsw.zipper zips for real; the device classes and the ad banner print their calls.
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        const string Banner = "com.igaworks.displayad.unity.IgawDisplayAdUnityBanner";
        readonly string className;
        readonly object[] ctorArgs;

        public AndroidJavaObject(string className, params object[] args) : this(className, args, true) { }

        internal AndroidJavaObject(string className, object[] args, bool print)
        {
            this.className = className;
            ctorArgs = args;
            if (print) Log("new " + this, args);
        }

        /// <summary>
        /// Calls return this object (null for com.tsw.zipper), not a Java result, so
        /// Call&lt;int&gt; gives 0 and Call&lt;string&gt; gives null.
        /// </summary>
        public void Call(string methodName, params object[] args) { Invoke(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return As<T>(Invoke(methodName, args)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return As<T>(Invoke(methodName, args)); }

        public T GetStatic<T>(string fieldName)
        {
            Log(this + "." + fieldName, new object[0]);
            // Only currentActivity gives a new object; any other field name gives this object back
            // instead of the field's value.
            return As<T>(fieldName == "currentActivity" ? new AndroidJavaObject("android.app.Activity", new object[0], false) : this);
        }

        /// <summary>
        /// Releases nothing, as there is no Java reference to free.
        /// </summary>
        public void Dispose() { }

        public override string ToString() { return className.Substring(className.LastIndexOf('.') + 1); }

        static T As<T>(object o) { return o is T ? (T)o : default(T); }

        static void Log(string what, object[] args)
        {
            Debug.Log(("[android] " + what + " " + string.Join(" ", Array.ConvertAll(args, a => a is string[] ? string.Join(",", (string[])a) : "" + a))).TrimEnd());
        }

        object Invoke(string methodName, object[] args)
        {
            if (className == "com.tsw.zipper")
            {
                if (methodName == "unzip") Unzip((string)args[0], (string)args[1]);
                if (methodName == "zip") Zip((string)args[0], (string[])args[1]);
                return null;
            }
            Log(this + "." + methodName, args);
            if (className == Banner && (methodName == "create" || methodName == "startBannerAd"))
            {
                ((AndroidJavaProxy)ctorArgs[1]).Invoke("AdLoadSuccess", new object[0]);
            }
            // Intent's builders return the intent; Uri.fromFile and createChooser hand back an object for the next call.
            return this;
        }

        // The plugin catches its own failure (a zip that is not there) and logs it, as Java code on the device would.
        static void Unzip(string zipPath, string location)
        {
            if (!File.Exists(zipPath)) { Debug.Log("[android] zipper: no file " + zipPath); return; }
            using (ZipArchive zip = ZipFile.OpenRead(zipPath))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    string path = Path.Combine(location, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    if (entry.Name != string.Empty) entry.ExtractToFile(path, true);
                }
            }
        }

        static void Zip(string zipFileName, string[] files)
        {
            File.Delete(zipFileName);
            using (ZipArchive zip = ZipFile.Open(zipFileName, ZipArchiveMode.Create))
            {
                foreach (string file in files) zip.CreateEntryFromFile(file, Path.GetFileName(file));
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, new object[0], false) { }
    }

    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }

        // The Java side calls the proxy's methods by name, private ones included.
        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            // Always returns null, dropping the method's result; a name no method has throws
            // NullReferenceException here.
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, args);
            return null;
        }
    }
}
