// Stand-in for the Android local notification plugin: each scheduled notification is printed.
using UnityEngine;

/// <summary>
/// Only logs; no notification is scheduled, and the style arguments are ignored.
/// </summary>
public static class LocalNotification
{
    public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon)
    {
        Debug.Log("[notification] " + id + " in " + delay + "s: " + title + " / " + message);
    }

    public static void SendRepeatingNotification(int id, long delay, long timeout, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon)
    {
        Debug.Log("[notification] " + id + " in " + delay + "s, every " + timeout + "s: " + title + " / " + message);
    }
}
