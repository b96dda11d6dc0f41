using System;

/// <summary>
/// The device's wall clock. Offset moves every reading (tests set it to reach a given hour or day).
/// </summary>
public class Time_Manager : MonoSingleton<Time_Manager>
{
    public static TimeSpan Offset = TimeSpan.Zero;

    /// <summary>
    /// The wall clock needs no sync, so it is always ready.
    /// </summary>
    public static bool IsReady { get { return true; } }

    public DateTime GetRealTime()
    {
        return DateTime.Now + Offset;
    }

    public DateTime GetLocalTime()
    {
        return GetRealTime();
    }

    /// <summary>
    /// Time since 1970-01-01 UTC.
    /// </summary>
    public TimeSpan GetSpanTime()
    {
        return DateTime.UtcNow + Offset - DateTime.UnixEpoch;
    }
}
