// Stand-in for the local notification plug-in (class LocalNotification): scheduled and cancelled notices are recorded and printed.
using System.Collections.Generic;
using Host;
using UnityEngine;

public static class LocalNotification
{
    /// <summary>Notices waiting to fire: id to "title / message".</summary>
    public static readonly Dictionary<int, string> Scheduled = new Dictionary<int, string>();

    static LocalNotification()
    {
        Frames.Reset += () => Scheduled.Clear();
    }

    public static void SendNotification(int id, long delayMs, string title, string message, Color32 bgColor,
        bool sound, bool vibrate, bool lights, string bigIcon)
    {
        Scheduled[id] = title + " / " + message;
        Device.Print("notify", "schedule #" + id + " in " + delayMs / 1000 + " s: " + Scheduled[id]);
    }

    public static void CancelNotification(int id)
    {
        Scheduled.Remove(id);
        Device.Print("notify", "cancel #" + id);
    }

    public static void ClearNotifications()
    {
        Scheduled.Clear();
        Device.Print("notify", "clear all");
    }
}
