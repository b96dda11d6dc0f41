/*
 * Checks system features against a running game: gem purchases through a store that is unpaid
 * until told otherwise, restoring gems held on a local server file, the back key's close or quit
 * flow, pause and resume, and a local save that must survive a restart and a region change.
 * Results are read from on-screen texts, from printed log lines, and from the saved game in
 * PlayerPrefs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static GameRun;

/// <summary>The gem shop, the gem log and restore, the back key, pause and resume, the local save.</summary>
public class SystemTests
{
    /// <summary>
    /// Parses the saved game text in PlayerPrefs as JSON and returns its gold, so tests can compare
    /// it with the live gold.
    /// </summary>
    static long SavedGold()
    {
        return JsonUtility.FromJson<Game_Data>(PlayerPrefs.GetString("growphone_my_data_v1.5_")).gold_;
    }

    [Fact]
    public void GemShop_StoreAnswersUnpaid_OnlyAPaidPurchaseGrantsGemsWithPopupAndServerLog()
    {
        using GameRun run = new GameRun().OnBoard();
        run.Do("tap ShopButton");
        Assert.Equal("Buy 50,000 gems for $4.99?", run.Screen("NormalPopup/Content"));
        run.Do("tap NormalPopup/YesBlue", "wait 1");
        // The first purchase comes back unpaid, so the gems stay at 5,000.
        Assert.Contains("[store] purchase growphone_50.000 not paid: UserCancelled", Lines());
        Assert.Equal("5,000", run.Screen("Hud/GemText"));
        // Only the next purchase is paid: 5,000 + 50,000 = 55,000.
        StandardPurchasingModule.PayNextPurchaseForTest();
        run.Do("tap ShopButton", "tap NormalPopup/YesBlue", "wait 1");
        Assert.Equal("55,000", run.Screen("Hud/GemText"));
        Assert.Equal("You received 50,000 gems.", run.Screen("NormalPopup/Content"));
        // The server log arrives later, so the test polls for it.
        Assert.True(run.Until(() => Lines().Any(l => l.StartsWith("[server] gem log uid=test-transaction-") && l.Contains("jewel=50000")), 0.1));
    }

    [Fact]
    public void GemRestore_GemsWaitingOnTheServerAreAddedWithPopup_ThenClearedAndLogged()
    {
        using GameRun run = new GameRun();
        // Puts 777 gems on the server for this player before the board loads, which is when the
        // restore runs.
        Directory.CreateDirectory(run.DataDir);
        File.WriteAllText(Path.Combine(run.DataDir, "server_gems.json"), "{ \"player@localhost\": 777 }");
        run.ToBoard();
        // The server clears the waiting gems, logs the 777 restored, then logs the player's new
        // total of 5,000 + 777 = 5,777.
        Assert.True(run.Until(() => Printed("[server] gems cleared for player@localhost"), 0.1));
        Assert.True(run.Until(() => Printed("[server] gem log uid=RESTORE jewel=777 email=player@localhost"), 0.1));
        Assert.True(run.Until(() => Printed("[server] gem log uid=local-player-1 jewel=5777 email=player@localhost"), 0.1));
        run.Do("wait 0.5");
        Assert.Equal("5,777", run.Screen("Hud/GemText"));
        Assert.Equal("777 gems have been restored.", run.Screen("NormalPopup/Content"));
        Assert.Contains("[server] gems waiting for player@localhost: 777", Lines());
    }

    [Fact]
    public void BackKey_ClosesThePopup_ElseSavesAndAsksToExit_NoPlaysOn_YesSchedulesNoticesAndQuits()
    {
        using GameRun run = new GameRun().ToBoard();
        // The first back only closes the popup already on screen.
        run.Do("back");
        Assert.Null(run.Screen("NormalPopup/Content"));
        run.Do("back");
        Assert.Equal("Do you want to quit the game?", run.Screen("NormalPopup/Content"));
        // No keeps the game running, and 5 s later no popup remains.
        run.Do("tap NormalPopup/NoBlue", "wait 5");
        Assert.False(run.Player.Quit);
        Assert.Null(run.Screen("NormalPopup/Content"));
        run.Do("back");
        // The gold is read just before Yes, so the saved value can be matched exactly.
        long gold = Board.Current_Have_Gold;
        run.Do("tap NormalPopup/Yes");
        Assert.True(run.Player.Quit);
        // Quitting schedules three notices and saves the current gold.
        Assert.Equal(3, Lines().Count(l => l.StartsWith("[notify] schedule")));
        Assert.Equal(gold, SavedGold());
    }

    [Fact]
    public void PauseAndResume_SaveAndNotices_BoostAndAudioStop_ThenNoticesCancelledAudioAndCooldownsBack()
    {
        using GameRun run = new GameRun().OnBoard();
        // Starts the gold boost so that pausing must deal with a running boost.
        run.Do("tap BoosterGold", "wait 10");
        Board.battery_.BatteryBoostOn(); // a finger still on the battery
        // Pausing saves the gold, ends the battery boost, stops its sound and schedules three
        // notices.
        run.Do("pause");
        Assert.Equal(Board.Current_Have_Gold, SavedGold());
        Assert.False(Singleton<CommonValue>.Instance.electric_boost_state);
        Assert.Contains("[audio] stop battery_booster_on", Lines());
        Assert.Equal(3, Lines().Count(l => l.StartsWith("[notify] schedule")));
        // Everything logged after this mark happens during or after the pause. No sound plays
        // while paused.
        int mark = Lines().Length;
        run.Do("wait 5");
        Assert.DoesNotContain(Lines().Skip(mark), l => l.StartsWith("[audio] play"));
        // Moves the clock 31 minutes ahead as if the player had been away.
        Time_Manager.Offset = TimeSpan.FromMinutes(31);
        run.Do("resume", "wait 5");
        // Resuming cancels the three notices and plays sound again.
        Assert.Equal(3, Lines().Count(l => l.StartsWith("[notify] cancel")));
        Assert.Contains(Lines().Skip(mark), l => l.StartsWith("[audio] play"));
        // The boost ended while away; the cooldown runs on from its saved end: about (1860 + 5) s of 7200 done.
        Assert.Equal("value=0 size=0", run.Screen("BoosterGold/ApplyCool"));
        // 1865 / 7200 ≈ 0.26, so the size text begins with 0.2.
        Assert.StartsWith("value=0 size=0.2", run.Screen("BoosterGold/Cool"));
    }

    [Fact]
    public void LocalSave_ProgressAndTipsSurviveARestart_AlsoAfterTheRegionChanged()
    {
        string data = NewDataDir();
        string saved, boost_time;
        int help_view;
        // The culture is changed for both runs and set back in finally, even if an assert fails.
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            // The first run saves under Korean settings and the second loads under US English, to
            // check the save across a region change.
            CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
            using (GameRun run = new GameRun(data).OnBoard())
            {
                // leaving the app: the phone pauses it, and the game's pause saves
                run.Do("tap BoosterGold", "wait 30", "tap cpu_101/Module/Module_Image", "quit");
                saved = Progress(Data);
                help_view = MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_;
                boost_time = BoostTime();
            }
            // Tapping the module left 2 technical points in the saved progress.
            Assert.Contains("tp=2 ", saved);
            // Some tips have been viewed, so the local save has a nonzero help_view_ to bring
            // back.
            Assert.NotEqual(0, help_view);
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            using (GameRun run = new GameRun(data))
            {
                // Waits until the loaded data is flagged valid before comparing.
                Assert.True(run.Until(() => Data.vailde_data, 0.1, 200));
                Assert.Equal(saved, Progress(Data));
                Assert.Equal(help_view, MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_);
                Assert.Equal(boost_time, BoostTime());
                run.Do("wait 12");
                // After 12 s the cpu module shows +2 from the restored state.
                Assert.Equal("+2", run.Screen("cpu_101/Module/Level/Text"));
            }
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        Directory.Delete(data, true);
    }

    /// <summary>
    /// Formats the saved gold boost time with the culture-invariant sortable pattern "s", so values
    /// saved under different regions compare as equal strings.
    /// </summary>
    static string BoostTime()
    {
        return MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.GetBoostTime(AD_BOOSTER_EVENT.Ad_Booster_Gold).ToString("s");
    }

    /// <summary>
    /// Flattens the progress fields into one string, with modules sorted by key and written as
    /// JSON. Comparing two strings then compares every one of these fields.
    /// </summary>
    static string Progress(Game_Data d)
    {
        return "gold=" + d.gold_ + " gem=" + d.gem_ + " tp=" + d.have_technical_point_ + " exp=" + d.exp_ + " board=" + d.board_key_
            + " battery=" + d.battery_key_ + "/" + d.remain_battery_ + " modules="
            + string.Join(",", d.save_module_map_.OrderBy(m => m.Key).Select(m => m.Key + ":" + JsonUtility.ToJson(m.Value)));
    }
}
