/*
 * Forwards zip and unzip requests to static methods of a Java class over Unity's Android bridge,
 * releasing the class handle after each call.
 */
using UnityEngine;

public class ZipUtil
{
    public static void Unzip(string zipFilePath, string location)
    {
        using (AndroidJavaClass zipClass = new AndroidJavaClass("com.tsw.zipper"))
        {
            zipClass.CallStatic("unzip", zipFilePath, location);
        }
    }

    public static void Zip(string zipFileName, params string[] files)
    {
        using (AndroidJavaClass zipClass = new AndroidJavaClass("com.tsw.zipper"))
        {
            zipClass.CallStatic("zip", zipFileName, files);
        }
    }
}
