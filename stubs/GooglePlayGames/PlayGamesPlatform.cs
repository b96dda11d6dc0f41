// Stand-in for the Google Play Games plug-in's PlayGamesPlatform and PlayGamesLocalUser: one local player, achievements and scores in the data folder.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using Host;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        const string ProgressFile = "play_games_achievements.json";
        const string ScoresFile = "play_games_scores.json";
        static PlayGamesPlatform instance;

        static PlayGamesPlatform()
        {
            Frames.Reset += () => { instance = null; Social.Active = null; };
        }

        /// <summary>
        /// Only stored here; in the plug-in it turns on the plug-in's debug logging.
        /// </summary>
        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();

        /// <summary>
        /// The configuration is ignored here; the plug-in sets up its instance with it.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }

        public static void Activate() => Social.Active = Instance;

        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public ILocalUser localUser => user;

        public ISavedGameClient SavedGame { get; } = new SavedGameClient();

        public void SignOut() => user.SignOut();

        class AchievementDef
        {
            public string id { get; set; }
            public bool incremental { get; set; }
        }

        // The service's own achievement list, kept beside the stand-in.
        static List<AchievementDef> Defs => ServiceFiles.Settings<List<AchievementDef>>("GooglePlayGames/achievements.json");

        static double Progress(Dictionary<string, double> all, string id) => all.TryGetValue(id, out double p) ? p : 0.0;

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            var progress = ServiceFiles.Load<Dictionary<string, double>>(ProgressFile);
            IAchievement[] list = user.authenticated
                ? Defs.Select(d => (IAchievement)new PlayGamesAchievement(d.id, Progress(progress, d.id))).ToArray()
                : new IAchievement[0];
            Frames.Post(() => callback(list));
        }

        public BasicApi.Achievement GetAchievement(string achievementId)
        {
            AchievementDef def = Defs.FirstOrDefault(d => d.id == achievementId);
            return def == null ? null : new BasicApi.Achievement { IsIncremental = def.incremental };
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            AchievementDef def = Defs.FirstOrDefault(d => d.id == achievementId);
            bool ok = user.authenticated && def != null;
            if (ok)
            {
                // A standard (not incremental) achievement unlocks on any progress above zero.
                if (!def.incremental && progress > 0.0)
                    progress = 100.0;
                var all = ServiceFiles.Load<Dictionary<string, double>>(ProgressFile);
                all[achievementId] = Math.Min(100.0, Math.Max(Progress(all, achievementId), progress));
                ServiceFiles.Save(ProgressFile, all);
                Device.Print("play-games", "achievement " + achievementId + " " + all[achievementId].ToString("0.#") + "%");
            }
            Frames.Post(() => callback(ok));
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                var all = ServiceFiles.Load<Dictionary<string, long>>(ScoresFile);
                // The last score replaces the stored one even when it is lower; Play Games keeps a
                // player's best score on a leaderboard.
                all[board] = score;
                ServiceFiles.Save(ScoresFile, all);
                Device.Print("play-games", "score " + board + " " + score);
            }
            Frames.Post(() => callback(ok));
        }

        /// <summary>
        /// Prints the list instead of opening the Play Games achievements screen.
        /// </summary>
        public void ShowAchievementsUI()
        {
            var progress = ServiceFiles.Load<Dictionary<string, double>>(ProgressFile);
            Device.Print("play-games", "achievements UI");
            foreach (AchievementDef d in Defs)
            {
                double p = Progress(progress, d.id);
                Device.Print("play-games", "  " + d.id + " " + p.ToString("0.#") + "%" + (p >= 100.0 ? " unlocked" : ""));
            }
        }

        public void ShowLeaderboardUI()
        {
            Device.Print("play-games", "leaderboards UI");
            foreach (var pair in ServiceFiles.Load<Dictionary<string, long>>(ScoresFile))
                Device.Print("play-games", "  " + pair.Key + " " + pair.Value);
        }
    }

    internal class PlayGamesAchievement : IAchievement
    {
        public PlayGamesAchievement(string id, double percent)
        {
            this.id = id;
            percentCompleted = percent;
        }

        public string id { get; }
        public double percentCompleted { get; }
        public bool completed => percentCompleted >= 100.0;
        public bool hidden => false;
        public DateTime lastReportedDate => DateTime.MinValue;
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        const string PlayerFile = "play_games_player.json";
        Dictionary<string, string> player = new Dictionary<string, string>();

        public bool authenticated { get; private set; }
        public bool underage => false;
        public Texture2D image => null;
        public string id => Get("id");
        public string userName => Get("name");
        public string Email => Get("email");

        string Get(string field) => authenticated && player.TryGetValue(field, out string v) ? v : string.Empty;

        /// <summary>
        /// Sign-in shows no screen and succeeds whenever online, with the saved player or a fixed
        /// default one; the plug-in's sign-in can fail or be cancelled by the person.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            Frames.Post(() =>
            {
                if (Device.Offline)
                {
                    Device.Print("play-games", "sign-in failed: no network");
                    callback(false);
                    return;
                }
                player = ServiceFiles.Load<Dictionary<string, string>>(PlayerFile);
                if (player.Count == 0)
                {
                    player = new Dictionary<string, string> { ["id"] = "local-player-1", ["name"] = "Player", ["email"] = "player@localhost" };
                    ServiceFiles.Save(PlayerFile, player);
                }
                authenticated = true;
                Device.Print("play-games", "signed in as " + userName + " <" + Email + ">");
                callback(true);
            });
        }

        internal void SignOut()
        {
            authenticated = false;
            Device.Print("play-games", "signed out");
        }
    }
}
