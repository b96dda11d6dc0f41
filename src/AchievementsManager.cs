/*
 * Keeps a local record of achievement progress and pushes it, along with seven leaderboard scores,
 * to Google Play Games. LoadAchievements reads the achievement definitions from the
 * Data/Achievements JSON into achievementdatas. When logged in, it then fetches the platform's
 * achievements, keeps each one not yet completed in uncompleted_achievements, and starts the
 * UpdateAchivements coroutine. Game code calls UpdateGold, UpdateTP, UpdateMoudle and
 * IncAchievement, which only raise Current_Percent in memory; the coroutine later reports one
 * changed achievement per pass and runs a leaderboard round about once a minute.
 * UpdatingReportProgress is one busy flag shared by achievement and score reports, so a report
 * attempted while another is pending is dropped without notice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

/// <summary>
/// Kind of event an achievement definition tracks; each update method below acts only on the kinds
/// it tests for, and Invalide is the starting value of a definition's type_.
/// </summary>
public enum AchievementType
{
    Invalide,
    Enchant_Module,
    Equip_Module,
    Booster,
    Booster_Battery,
    Battery_Take_off,
    Battery_Change,
    Have_TP,
    Have_Gold,
    Have_Same_Gold,
    BreakDown,
    Tuto_End,
    Connection,
    Exit
}

/// <summary>
/// One achievement definition from the JSON. key_ must equal the platform achievement id, because
/// achievementdatas and uncompleted_achievements are looked up with the same string. value001_
/// holds the target (gold or TP amount, count, module, board or battery key) depending on type_,
/// and value002_ is read as a module key for Enchant_Module.
/// </summary>
[Serializable]
public class AchievementData
{
    public AchievementType type_ = AchievementType.Invalide;
    public string key_ = string.Empty;
    public string title_ = string.Empty;
    public long value001_;
    public int value002_ = 0;
    public int value003_ = 0;
    public int value004_ = 0;
}

/// <summary>
/// JsonUtility cannot parse a bare top-level array, so the JSON root must be an object with an
/// "achievements" array.
/// </summary>
[Serializable]
public class Achievement_Datas
{
    public AchievementData[] achievements;
}

/// <summary>
/// Local progress for one platform achievement: Percent_Completed is the last value the platform
/// accepted, Current_Percent the value computed in game, and a report is due only while
/// Current_Percent is above Percent_Completed.
/// </summary>
public class Achievement
{
    public bool Completed { get; set; } = false;
    public bool Hidden { get; set; } = false;
    public bool UpdateFail { get; set; } = false;
    public double Percent_Completed { get; set; } = 0.0;
    public double Current_Percent { get; set; } = 0.0;
}

[Serializable]
public class AchievementsMgr : MonoSingleton<AchievementsMgr>
{
    /// <summary>
    /// Set when a progress or score report is sent and cleared in its callback; while set,
    /// UpdateAhievement and UpdateScore return without sending.
    /// </summary>
    private bool UpdatingReportProgress { get; set; } = false;
    private Dictionary<string, Achievement> uncompleted_achievements = new Dictionary<string, Achievement>();
    private Dictionary<string, AchievementData> achievementdatas = new Dictionary<string, AchievementData>();

    /// <summary>
    /// Last value sent to each leaderboard; the coroutine sends a value only when it grows past
    /// this, UpdateAllScore whenever it differs.
    /// </summary>
    private long last_update_gold_ = 0;
    private long last_update_tp_ = 0;
    private long last_update_playtime_ = 0;
    private long last_update_repair_ = 0;
    private long last_update_booster_ = 0;
    private long last_update_booster_signal_ = 0;
    private long last_update_level_ = 0;

    /// <summary>
    /// Set only inside the platform callback, and only when at least one achievement came back;
    /// every progress method does nothing until it is true.
    /// </summary>
    public bool achievements_loaded_ = false;

    /// <summary>
    /// Once loading has succeeded, later calls return at once; before that, each call reloads the
    /// definitions and, if logged in, requests the achievements again and starts another coroutine.
    /// </summary>
    public void LoadAchievements()
    {
        if (achievements_loaded_)
        {
            return;
        }
        // Cleared first so a repeated call does not hit duplicate keys from the previous load.
        achievementdatas.Clear();
        TextAsset json_file = Resources.Load("Data/Achievements") as TextAsset;
        if (null == json_file)
        {
            return;
        }

        var datas = JsonUtility.FromJson<Achievement_Datas>(json_file.text);
        if (datas.achievements == null)
        {
            Debug.LogError("LoadAchievements load error");
            return;
        }

        uncompleted_achievements.Clear();
        for (int i = 0; i < datas.achievements.Length; ++i)
        {
            AchievementData data = datas.achievements[i];
            // Dictionary.Add throws on a repeated key_, which stops the load partway.
            achievementdatas.Add(data.key_, data);
        }

        // When logged out, the definitions are loaded but achievements_loaded_ stays false and no
        // coroutine starts, so all progress methods stay inactive until a later call made while
        // logged in.
        if (MonoSingleton<GPGSMgr>.Instance.IsLogin == false)
        {
            return;
        }

        // The callback runs later; a null or empty result returns before setting
        // achievements_loaded_, leaving tracking off.
        Social.LoadAchievements(achievements => {
            if (achievements == null) return;
            if (achievements.Length <= 0) return;
            string achievements_log = "My achievements:\n";
            foreach (IAchievement achievement in achievements)
            {
                achievements_log += "\t" + achievement.id + " "
                    + achievement.percentCompleted + " " + achievement.completed + " " 
                    + achievement.lastReportedDate + "\n";

                // Completed achievements are left out, so uncompleted_achievements only ever holds
                // ids that still need reports.
                if (achievement.completed)
                {
                    continue;
                }

                GooglePlayGames.BasicApi.Achievement gpg_achievement = null;
                gpg_achievement = PlayGamesPlatform.Instance.GetAchievement(achievement.id);

                // Hidden is set for achievements the platform marks hidden and for every
                // non-incremental one, so those are reported only once Current_Percent reaches 100
                // rather than step by step.
                Achievement uncompleted_achievement = new Achievement()
                {
                    Completed = false,
                    UpdateFail = false,
                    Percent_Completed = achievement.percentCompleted,
                    Current_Percent = achievement.percentCompleted,
                    Hidden = achievement.hidden | (gpg_achievement.IsIncremental == false)
                };

                // Add throws if the platform returns the same id twice.
                uncompleted_achievements.Add(achievement.id, uncompleted_achievement);
            }

            achievements_loaded_ = true;
        });

        // Started right after the request rather than in the callback; the coroutine polls
        // achievements_loaded_ every second until the callback sets it.
        StartCoroutine("UpdateAchivements");
    }

    /// <summary>
    /// Makes CheckAchivementUncompleted run once per manager, the first time the game is in play
    /// after loading.
    /// </summary>
    bool checked_uncompleted_achievements = false;
    /// <summary>
    /// Runs once per second forever. A pass first checks for a pending report or logout, then
    /// reports the first achievement whose whole-number percent has risen. When 60 seconds have
    /// passed since the last round, it then walks the leaderboards one step every 5 seconds before
    /// resuming achievement passes.
    /// </summary>
    IEnumerator UpdateAchivements()
    {
        int wait_count = 0;
        int ranking_step = 0;

        float last_update_time = Time.time;
        bool active_rank_update = false;
        UpdatingReportProgress = false;

        while (true)
        {
            if (false == achievements_loaded_)
            {
                yield return new WaitForSeconds(1.0f);
                continue;
            }

            // The scan waits for the InGame_Game state, since it reads the live board and game
            // data.
            if (false == checked_uncompleted_achievements
                && Game_State.InGame_Game == MonoSingleton<GameState>.Instance.CurrentState)
            {
                CheckAchivementUncompleted();
                checked_uncompleted_achievements = true;
            }

            yield return new WaitForSeconds(1.0f);

            // Logged out or a report still pending: skip the pass. wait_count counts consecutive
            // skipped passes.
            if (false == MonoSingleton<GPGSMgr>.Instance.IsLogin || UpdatingReportProgress)
            {
                wait_count++;
                // After more than 60 waits in a row the busy flag is cleared so a lost callback
                // cannot block reports for good.
                if (wait_count > 60 && UpdatingReportProgress)
                {
                    UpdatingReportProgress = false;
                }
                continue;
            }
            wait_count = 0;

            // Only the first achievement that needs a report is sent, then the loop breaks,
            // because the busy flag would make any second send in the same pass return without
            // reporting; the rest follow in later passes in dictionary order.
            var enumer = uncompleted_achievements.GetEnumerator();
            while (enumer.MoveNext())
            {
                if (enumer.Current.Value.Completed)
                {
                    continue;
                }

                if (enumer.Current.Value.UpdateFail)
                {
                    continue;
                }

                // No progress beyond what the platform already has.
                if (enumer.Current.Value.Current_Percent <= enumer.Current.Value.Percent_Completed)
                {
                    continue;
                }

                // Hidden achievements are held back until they are complete.
                if (enumer.Current.Value.Hidden)
                {
                    if (enumer.Current.Value.Current_Percent < 100)
                    {
                        continue;
                    }
                }

                // Requires a change of at least one whole percent: with Percent_Completed 12.4, a
                // Current_Percent of 12.9 truncates to 12 as well and is skipped, while 13.1 is
                // sent.
                if ((int)enumer.Current.Value.Current_Percent == (int)enumer.Current.Value.Percent_Completed)
                {
                    continue;
                }

                UpdateAhievement(enumer.Current.Key, enumer.Current.Value.Current_Percent);
                break;
            }

            // last_update_time starts when the coroutine starts, so the first leaderboard round
            // begins about 60 seconds later, and each later one about 60 seconds after the
            // previous round ended.
            if (Time.time - last_update_time > 60.0f)
            {
                active_rank_update = true;
            }

            // Each iteration waits 5 seconds and handles one leaderboard, steps 1 to 7. The
            // default case ends the round and restarts the 60-second timer, so a full round takes
            // at least 40 seconds.
            ranking_step = 0;
            while(active_rank_update)
            {
                yield return new WaitForSeconds(5.0f);

                // While busy, ranking_step is not advanced, so the same leaderboard is retried
                // after the next wait; after 60 busy waits (about 5 minutes) the flag is cleared.
                if (UpdatingReportProgress)
                {
                    wait_count++;
                    if (wait_count > 60)
                    {
                        UpdatingReportProgress = false;
                    }

                    continue;
                }
                wait_count = 0;

                ranking_step++;
                switch (ranking_step)
                {
                    case 1:
                        {
                            long current_tp = MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.have_technical_point_;
                            // Only an increase is sent; a lower value, such as after spending, is
                            // not sent here. The continue just moves on to the next step after the
                            // wait.
                            if (last_update_tp_ >= current_tp)
                            {
                                continue;
                            }
                            last_update_tp_ = current_tp;
                            UpdateScore("LEADERBOARD_ID_TP", last_update_tp_);
                        }
                        break;
                    case 2:
                        {
                            long current_have_gold = MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold;
                            if (last_update_gold_ >= current_have_gold)
                            {
                                continue;
                            }
                            last_update_gold_ = current_have_gold;
                            UpdateScore("LEADERBOARD_ID_GOLD", last_update_gold_);

                        }
                        break;
                    case 3:
                        {
                            // The stored play time is multiplied by 1000 before comparing and
                            // sending, so 90 becomes 90000.
                            long current_playtime = MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.play_time_ * 1000;
                            if (last_update_playtime_ >= current_playtime)
                            {
                                continue;
                            }
                            last_update_playtime_ = current_playtime;
                            UpdateScore("LEADERBOARD_ID_PLAYTIME", current_playtime);
                        }
                        break;
                    case 4:
                        {
                            long current_booster = MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.active_booster_count_;
                            if (last_update_booster_ >= current_booster)
                            {
                                continue;
                            }
                            last_update_booster_ = current_booster;
                            UpdateScore("LEADERBOARD_ID_BOOSTER", last_update_booster_);
                        }
                        break;
                    case 5:
                        {
                            long current_repair = MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.active_repair_count_;
                            if (last_update_repair_ >= current_repair)
                            {
                                continue;
                            }
                            last_update_repair_ = current_repair;
                            UpdateScore("LEADERBOARD_ID_REPAIR", last_update_repair_);

                        }
                        break;
                    case 6:
                        {
                            long current_booster_signal = MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.active_booster_signal_;
                            if (last_update_booster_signal_ >= current_booster_signal)
                            {
                                continue;
                            }
                            last_update_booster_signal_ = current_booster_signal;
                            UpdateScore("LEADERBOARD_ID_ACTION_SIGNAL", last_update_booster_signal_);
                        }
                        break;
                    case 7:
                        {
                            long current_levle = MonoSingleton<Board_Manager>.Instance.main_board_.level_data_.key_;
                            if (last_update_level_ >= current_levle)
                            {
                                continue;
                            }
                            last_update_level_ = current_levle;
                            UpdateScore("LEADERBOARD_ID_MAPID", last_update_level_);
                        }
                        break;

                    default:
                        // Round finished; the next starts once another 60 seconds have passed.
                        last_update_time = Time.time;
                        active_rank_update = false;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Pushes all seven leaderboards at once without waiting for the coroutine. Each uses != rather
    /// than the coroutine's &gt;=, so lower values are sent too, and each updates the stored value
    /// that the coroutine then compares against.
    /// </summary>
    public void UpdateAllScore()
    {
        long current_tp = MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.have_technical_point_;
        if (last_update_tp_ != current_tp)
        {
            last_update_tp_ = current_tp;
            UpdateScore("LEADERBOARD_ID_TP", last_update_tp_);

        }

        long current_have_gold = MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold;
        if (last_update_gold_ != current_have_gold)
        {
            last_update_gold_ = current_have_gold;
            UpdateScore("LEADERBOARD_ID_GOLD", last_update_gold_);
        }

        long current_playtime = MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.play_time_ * 1000;
        if (last_update_playtime_ != current_playtime)
        {
            last_update_playtime_ = current_playtime;
            UpdateScore("LEADERBOARD_ID_PLAYTIME", last_update_playtime_);
        }

        long current_score = MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.active_booster_count_;
        if (last_update_booster_ != current_score)
        {
            last_update_booster_ = current_score;
            UpdateScore("LEADERBOARD_ID_BOOSTER", current_score);
        }

        current_score = MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.active_repair_count_;
        if (last_update_repair_ != current_score)
        {
            last_update_repair_ = current_score;
            UpdateScore("LEADERBOARD_ID_REPAIR", current_score);
        }

        current_score = MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.active_booster_signal_;
        if (last_update_booster_signal_ != current_score)
        {
            last_update_booster_signal_ = current_score;
            UpdateScore("LEADERBOARD_ID_ACTION_SIGNAL", current_score);
        }

        current_score = MonoSingleton<Board_Manager>.Instance.main_board_.level_data_.key_;
        if (last_update_level_ != current_score)
        {
            last_update_level_ = current_score;
            UpdateScore("LEADERBOARD_ID_MAPID", current_score);
        }
    }

    /// <summary>
    /// Sends one achievement's progress. Nothing is sent when logged out, when Time_Manager is not
    /// ready, before loading, for an id not in uncompleted_achievements, or while another report is
    /// pending. On success Percent_Completed takes the sent value, and from 100 up the achievement
    /// is marked Completed. On failure both values stay as they were, so the coroutine sends again
    /// on a later pass.
    /// </summary>
    public void UpdateAhievement(string gpgs_id, double progress)
    {
        if(!MonoSingleton<GPGSMgr>.Instance.IsLogin)
        {
            return;
        }

        if (!Time_Manager.IsReady)
        {
            return;
        }

        if (false == achievements_loaded_)
        {
            return;
        }

        Achievement prograss_achievement = null;
        uncompleted_achievements.TryGetValue(gpgs_id, out prograss_achievement);
        AchievementData achievementData = null;
        achievementdatas.TryGetValue(gpgs_id, out achievementData);

        // Ids absent from uncompleted_achievements include ones already completed when the list
        // was loaded.
        if (null == prograss_achievement)
        {
            return;
        }

        if (UpdatingReportProgress)
        {
            return;
        }

        // The flag is set before the call and cleared in the callback whatever the outcome; if the
        // callback never comes, the coroutine clears it after 60 busy waits.
        UpdatingReportProgress = true;
        PlayGamesPlatform.Instance.ReportProgress(gpgs_id, progress, (bool success) => 
        {
            UpdatingReportProgress = false;
            if (success == true)
            {
                if (progress >= 100.0)
                {
                    prograss_achievement.Completed = true;
                }
                prograss_achievement.Percent_Completed = progress;
            }
        });
    }

    /// <summary>
    /// Sends one leaderboard score under the same login, readiness and busy-flag rules as
    /// UpdateAhievement, but without the loaded check; the result only clears the busy flag.
    /// </summary>
    public void UpdateScore(string gpgs_id, long score)
    {
        if (!MonoSingleton<GPGSMgr>.Instance.IsLogin)
        {
            return;
        }

        if (!Time_Manager.IsReady)
        {
            return;
        }

        if (UpdatingReportProgress)
        {
            return;
        }

        UpdatingReportProgress = true;
        PlayGamesPlatform.Instance.ReportScore(score, gpgs_id, (bool success) =>
        {
            UpdatingReportProgress = false;
        });
    }
    
    /// <summary>
    /// With no network, shows the localized network_fail notice for 3 seconds; when logged out,
    /// starts a login whose callback opens the achievements UI only if the login succeeds.
    /// </summary>
    public void ShowAhievementsBoard()
    {
        if (!Welrevan.IsConnectedNetwork())
        {
            MonoSingleton<UI_Manager>.Instance.popup_notice_.OpenPopup(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("network_fail"), 3.0f, Vector3.zero);

            return;
        }

        if (!MonoSingleton<GPGSMgr>.Instance.IsLogin)
        {
            MonoSingleton<GPGSMgr>.Instance.Login(AhievementsLoginCallback);
            return;
        }

        Social.ShowAchievementsUI();
    }

    public void ShowLeaderboardUI()
    {
        if (!Welrevan.IsConnectedNetwork())
        {
            MonoSingleton<UI_Manager>.Instance.popup_notice_.OpenPopup(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("network_fail"), 3.0f, Vector3.zero);

            return;
        }

        if (!MonoSingleton<GPGSMgr>.Instance.IsLogin)
        {
            MonoSingleton<GPGSMgr>.Instance.Login(LeaderboardUILoginCallback);
            return;
        }
        Social.ShowLeaderboardUI();
    }

    /// <summary>
    /// Login results for the two board buttons: on success they open the UI the button asked for,
    /// on failure nothing is shown.
    /// </summary>
    public void AhievementsLoginCallback(bool result)
    {
        if (!result)
        {
            return;
        }

        Social.ShowAchievementsUI();
    }

    public void LeaderboardUILoginCallback(bool result)
    {
        if (!result)
        {
            return;
        }

        Social.ShowLeaderboardUI();
    }

    /// <summary>
    /// Marks the achievement as complete only when the two values are exactly equal; it never
    /// lowers Current_Percent.
    /// </summary>
    void AchivementCompare(string key, long current_value, long target_value)
    {
        if (!achievements_loaded_)
        {
            return;
        }

        Achievement ahievement = null;
        if (!uncompleted_achievements.TryGetValue(key, out ahievement))
        {
            return;
        }

        // Example: target 5000 gold and 5000 held sets 100, but 5001 leaves it unchanged.
        if (current_value == target_value)
        {
            ahievement.Current_Percent = 100;
        }
    }

    /// <summary>
    /// Sets Current_Percent to current / target as a percentage, capped at 100; this can lower it
    /// when the value drops, though the coroutine reports only rises above Percent_Completed.
    /// </summary>
    void AchivementProgress(string key, double current_value, double target_value)
    {
        if (!achievements_loaded_)
        {
            return;
        }

        Achievement ahievement = null;
        if (!uncompleted_achievements.TryGetValue(key, out ahievement))
        {
            return;
        }

        // A target of zero or less meets this at once whenever current is at or above it, so the
        // division below never sees a zero target with a non-negative current.
        if (current_value >= target_value)
        {
            ahievement.Current_Percent = 100;
            return;
        }
        // Example: 250 of a 1000 target gives 25.
        ahievement.Current_Percent = (current_value / target_value) * 100.0;
    }

    /// <summary>
    /// For gold achievements, Have_Same_Gold must match value001_ exactly, while Have_Gold counts
    /// as a fraction of it; both read the main board's current gold.
    /// </summary>
    public void UpdateGold()
    {
        if (!achievements_loaded_)
        {
            return;
        }

        long have_gold = MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold;
        long target_gold = 0;
        AchievementData data = null;
        var enumer = uncompleted_achievements.GetEnumerator();
        while (enumer.MoveNext())
        {
            if (enumer.Current.Value.Completed)
            {
                continue;
            }

            if (enumer.Current.Value.Current_Percent >= 100)
            {
                continue;
            }

            if (!achievementdatas.ContainsKey(enumer.Current.Key))
            {
                continue;
            }
            data = achievementdatas[enumer.Current.Key];

            if (data == null)
            {
                continue;
            }

            if (data.type_ != AchievementType.Have_Same_Gold
                && data.type_ != AchievementType.Have_Gold)
            {
                continue;
            }

            // value001_ is the gold target for both gold types.
            target_gold = data.value001_;
            if (data.type_ == AchievementType.Have_Same_Gold)
            {
                AchivementCompare(enumer.Current.Key, have_gold, target_gold);
            }
            else
            {
                AchivementProgress(enumer.Current.Key, have_gold, target_gold);
            }
        }
    }

    /// <summary>
    /// Progress for Have_TP uses the accumulated TP total, not the currently held TP that the TP
    /// leaderboard sends.
    /// </summary>
    public void UpdateTP()
    {
        if (!achievements_loaded_)
        {
            return;
        }

        // Example: value001_ 200 and 50 accumulated sets 25.
        long tp = MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.accumulate_techinical_point;
        AchievementData data = null;
        var enumer = uncompleted_achievements.GetEnumerator();
        while (enumer.MoveNext())
        {
            if (enumer.Current.Value.Completed)
            {
                continue;
            }

            if (enumer.Current.Value.Current_Percent >= 100)
            {
                continue;
            }

            if (!achievementdatas.TryGetValue(enumer.Current.Key, out data))
            {
                continue;
            }

            if (data.type_ != AchievementType.Have_TP)
            {
                continue;
            }

            AchivementProgress(enumer.Current.Key, tp, data.value001_);
        }
    }

    /// <summary>
    /// For module events, Equip_Module completes when value001_ equals the module key passed in,
    /// and Enchant_Module progresses by the total level reported by Module_Manager against
    /// value001_.
    /// </summary>
    public void UpdateMoudle(int module_key, int level)
    {
        if (!achievements_loaded_)
        {
            return;
        }

        // The level is cast to byte before being passed on.
        long total = MonoSingleton<Module_Manager>.Instance.TotalLevel(module_key, (byte)level);

        AchievementData data = null;
        var enumer = uncompleted_achievements.GetEnumerator();
        while (enumer.MoveNext())
        {
            if (enumer.Current.Value.Completed)
            {
                continue;
            }

            if (enumer.Current.Value.Current_Percent >= 100)
            {
                continue;
            }

            if (!achievementdatas.TryGetValue(enumer.Current.Key, out data))
            {
                continue;
            }

            if (data.type_ != AchievementType.Enchant_Module
                && data.type_ != AchievementType.Equip_Module)
            {
                continue;
            }

            // Equip_Module here compares value001_ with the module key, while
            // CheckAchivementUncompleted reads the same field as a board or battery key.
            if (data.type_ == AchievementType.Equip_Module)
            {
                AchivementCompare(enumer.Current.Key, data.value001_, module_key);
            }
            else
            {
                AchivementProgress(enumer.Current.Key, total, data.value001_);
            }
        }
    }

    /// <summary>
    /// Adds one event to every matching count achievement, deriving the current count from the
    /// stored percentage, because only the percentage is kept.
    /// </summary>
    public void IncAchievement(AchievementType type)
    {
        if (!achievements_loaded_)
        {
            return;
        }

        if (type != AchievementType.Booster
            && type != AchievementType.Booster_Battery
            && type != AchievementType.BreakDown
            && type != AchievementType.Battery_Change
            && type != AchievementType.Connection)
        {
            return;
        }

        AchievementData data = null;
        double current_progress = 0.0;
        var enumer = uncompleted_achievements.GetEnumerator();
        while (enumer.MoveNext())
        {
            if (enumer.Current.Value.Completed)
            {
                continue;
            }
            if (enumer.Current.Value.Current_Percent >= 100)
            {
                continue;
            }
            if (!achievementdatas.TryGetValue(enumer.Current.Key, out data))
            {
                continue;
            }
            if (data.type_ != type)
            {
                continue;
            }
            // Example: value001_ 50 at 40% gives 50 * 40 * 0.01 = 20, plus one is 21, which
            // AchivementProgress turns into 42%.
            current_progress = data.value001_ * enumer.Current.Value.Current_Percent * 0.01f;
            current_progress += 1;
            AchivementProgress(enumer.Current.Key, current_progress, data.value001_);
        }
    }

    /// <summary>
    /// Same types as the one-step overload, but the caller supplies the absolute count, so nothing
    /// is rebuilt from the percentage.
    /// </summary>
    public void IncAchievement(AchievementType type, long current_count)
    {
        if (!achievements_loaded_)
        {
            return;
        }

        if (type != AchievementType.Booster
            && type != AchievementType.Booster_Battery
            && type != AchievementType.BreakDown
            && type != AchievementType.Battery_Change
            && type != AchievementType.Connection)
        {
            return;
        }

        AchievementData data = null;
        var enumer = uncompleted_achievements.GetEnumerator();
        while (enumer.MoveNext())
        {
            if (enumer.Current.Value.Completed)
            {
                continue;
            }

            if (enumer.Current.Value.Current_Percent >= 100)
            {
                continue;
            }

            if (!achievementdatas.TryGetValue(enumer.Current.Key, out data))
            {
                continue;
            }

            if (data.type_ != type)
            {
                continue;
            }
            AchivementProgress(enumer.Current.Key, current_count, data.value001_);
        }
    }

    /// <summary>
    /// Run once after loading, this marks as complete any Enchant_Module or Equip_Module
    /// achievement the current saved state already satisfies, so earlier progress is picked up.
    /// Other types are skipped.
    /// </summary>
    void CheckAchivementUncompleted()
    {
        var enumer = uncompleted_achievements.GetEnumerator();
        while (enumer.MoveNext())
        {
            if (enumer.Current.Value.Completed)
            {
                continue;
            }

            if (enumer.Current.Value.UpdateFail)
            {
                continue;
            }

            AchievementData data = null;
            if (!achievementdatas.TryGetValue(enumer.Current.Key, out data))
            {
                continue;
            }

            // Inside this switch, continue moves to the next achievement, and break ends the
            // current case.
            switch(data.type_)
            {
                case AchievementType.Enchant_Module:
                    {
                        Module_Info module_info = null;
                        if (!MonoSingleton<Module_Manager>.Instance.GetModuleInfo(data.value002_, out module_info))
                        {
                            continue;
                        }

                        var module_enumer =  MonoSingleton<Board_Manager>.Instance.main_board_.active_module_data_map_.GetEnumerator();
                        while(module_enumer.MoveNext())
                        {
                            if(module_enumer.Current.Value.init_module_info_ == null)
                            {
                                continue;
                            }

                            // Only active modules of the same module_type_ as the definition's
                            // value002_ module are considered.
                            if (string.Compare(module_enumer.Current.Value.init_module_info_.module_type_, module_info.module_type_) != 0)
                            {
                                continue;
                            }

                            // A module whose key is greater than the definition's marks it
                            // complete; an equal or lower key does not.
                            if (module_info.module_key_ >= module_enumer.Current.Value.init_module_info_.module_key_)
                            {
                                continue;
                            }
                            enumer.Current.Value.Current_Percent = 100;
                            break;
                        }
                    }
                    break;

                case AchievementType.Equip_Module:
                    {
                        Board_Info board_info = null;
                        Battery_Info battery_info = null;
                        // value001_ is tried first as a board key, then as a battery key; it
                        // counts as done when the current board or battery key is at least that
                        // key, and a key that is neither is skipped.
                        if (MonoSingleton<Board_Manager>.Instance.GetBoardInfo((int)data.value001_, out board_info))
                        {
                            if (board_info.key_ > MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.board_key_)
                            {
                                continue;
                            }

                            enumer.Current.Value.Current_Percent = 100;
                        }
                        else if (MonoSingleton<Board_Manager>.Instance.GetBatteryInfo((int)data.value001_, out battery_info))
                        {
                            if (battery_info.key_ > MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.battery_key_)
                            {
                                continue;
                            }

                            enumer.Current.Value.Current_Percent = 100;
                        }
                        else continue;
                    }
                    break;

                default:
                    continue;
            }
        }
    }
}
