// Stand-in for the local notification plug-in (class LocalNotification): scheduled and cancelled notices are printed.
using Host;
using UnityEngine;

public static class LocalNotification
{
    public static void SendNotification(int id, long delayMs, string title, string message, Color32 bgColor,
        bool sound, bool vibrate, bool lights, string bigIcon)
    {
        Device.Print("notify", "schedule #" + id + " in " + delayMs / 1000 + " s: " + title + " / " + message);
    }

    public static void CancelNotification(int id)
    {
        Device.Print("notify", "cancel #" + id);
    }
}
