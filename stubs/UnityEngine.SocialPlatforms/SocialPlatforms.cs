// Stand-in for Unity's UnityEngine.SocialPlatforms interfaces (the social API that Play Games plugs into).
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// This has fewer members than Unity's ISocialPlatform, which also declares ReportProgress and
    /// ReportScore.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void LoadAchievements(Action<IAchievement[]> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    public interface ILocalUser
    {
        string userName { get; }
        string id { get; }
        Texture2D image { get; }
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        bool underage { get; }
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
        bool hidden { get; }
        DateTime lastReportedDate { get; }
    }
}
