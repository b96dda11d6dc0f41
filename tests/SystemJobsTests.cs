using System;
using System.IO;
using System.Linq;
using System.Threading;
using Host;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class SystemJobsTests
{
    static string[] Lines()
    {
        lock (Device.Lines)
            return Device.Lines.ToArray();
    }

    [Fact]
    public void GemShop_StoreAnswersUnpaid_OnlyAPaidPurchaseGrantsGemsWithPopupAndServerLog()
    {
        using GameRun run = new GameRun().ToBoard();
        run.Do("tap NormalPopup/Ok", "tap ShopButton");
        Assert.Equal("Buy 50,000 gems for $4.99?", run.Screen("NormalPopup/Content"));
        run.Do("tap NormalPopup/YesBlue", "wait 1");
        Assert.Contains("[store] purchase growphone_50.000 not paid: UserCancelled", Lines());
        Assert.Equal("5,000", run.Screen("Hud/GemText"));
        StandardPurchasingModule.PayNextPurchaseForTest();
        run.Do("tap ShopButton", "tap NormalPopup/YesBlue", "wait 1");
        Assert.Equal("55,000", run.Screen("Hud/GemText"));
        Assert.Equal("You received 50,000 gems.", run.Screen("NormalPopup/Content"));
        Assert.True(run.Until(() => GameRun.Printed("[server] gem log uid=test-transaction-"), 0.1));
        Assert.Contains(Lines(), l => l.StartsWith("[server] gem log uid=test-transaction-") && l.Contains("jewel=50000"));
    }

    [Fact]
    public void GemRestore_GemsWaitingOnTheServerAreAddedWithPopup_ThenClearedAndLogged()
    {
        using GameRun run = new GameRun();
        Directory.CreateDirectory(run.DataDir);
        string file = Path.Combine(run.DataDir, "server_gems.json");
        File.WriteAllText(file, "{ \"player@localhost\": 777 }");
        run.ToBoard();
        Assert.True(run.Until(() => GameRun.Printed("[server] gems cleared for player@localhost"), 0.1));
        Assert.True(run.Until(() => GameRun.Printed("[server] gem log uid=RESTORE jewel=777 email=player@localhost"), 0.1));
        Assert.True(run.Until(() => GameRun.Printed("[server] gem log uid=local-player-1 jewel=5777 email=player@localhost"), 0.1));
        run.Do("wait 0.5");
        Assert.Equal("5,777", run.Screen("Hud/GemText"));
        Assert.Equal("777 gems have been restored.", run.Screen("NormalPopup/Content"));
        Assert.DoesNotContain("player@localhost", File.ReadAllText(file));
        Assert.Contains("[server] gems waiting for player@localhost: 777", Lines());
    }

    [Fact]
    public void BackKey_ClosesThePopup_ElseSavesAndAsksToExit_NoPlaysOn_YesSchedulesNoticesAndQuits()
    {
        using GameRun run = new GameRun().ToBoard();
        run.Do("back");
        Assert.Null(run.Screen("NormalPopup/Content"));
        run.Do("back");
        Assert.Equal("Do you want to quit the game?", run.Screen("NormalPopup/Content"));
        run.Do("tap NormalPopup/NoBlue", "wait 5");
        Assert.False(run.Player.Quit);
        Assert.Null(run.Screen("NormalPopup/Content"));
        run.Do("back");
        long gold = MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold;
        run.Do("tap NormalPopup/Yes");
        Assert.True(run.Player.Quit);
        Assert.Equal(3, Lines().Count(l => l.StartsWith("[notify] schedule")));
        Assert.Equal(gold, JsonUtility.FromJson<Game_Data>(PlayerPrefs.GetString("growphone_my_data_v1.5_")).gold_);
    }

    [Fact]
    public void PauseAndResume_SaveAndNotices_BoostAndAudioStop_ThenNoticesCancelledAudioAndCooldownsBack()
    {
        using GameRun run = new GameRun().ToBoard();
        run.Do("tap NormalPopup/Ok", "tap BoosterGold", "wait 10");
        MainBoard board = MonoSingleton<Board_Manager>.Instance.main_board_;
        board.battery_.BatteryBoostOn(); // a finger still on the battery
        run.Do("pause");
        Assert.Equal(board.Current_Have_Gold, JsonUtility.FromJson<Game_Data>(PlayerPrefs.GetString("growphone_my_data_v1.5_")).gold_);
        Assert.False(Singleton<CommonValue>.Instance.electric_boost_state);
        Assert.Contains("[audio] stop battery_booster_on", Lines());
        Assert.Equal(3, Lines().Count(l => l.StartsWith("[notify] schedule")));
        int mark = Lines().Length;
        run.Do("wait 5");
        Assert.DoesNotContain(Lines().Skip(mark), l => l.StartsWith("[audio] play"));
        Time_Manager.Offset = TimeSpan.FromMinutes(31);
        run.Do("resume", "wait 5");
        Assert.Equal(3, Lines().Count(l => l.StartsWith("[notify] cancel")));
        Assert.Contains(Lines().Skip(mark), l => l.StartsWith("[audio] play"));
        // The boost ended while away; the cooldown runs on from its saved end: about (1860 + 5) s of 7200 done.
        Assert.Equal("value=0 size=0", run.Screen("BoosterGold/ApplyCool"));
        Assert.StartsWith("value=0 size=0.2", run.Screen("BoosterGold/Cool"));
    }

    [Fact]
    public void LocalSave_ProgressSettingsTipsAndBoostersSurviveARestart()
    {
        string data = Path.Combine(Path.GetTempPath(), "game-test-save-" + Guid.NewGuid().ToString("N"));
        string saved;
        Game_Local_Save_Data local;
        using (GameRun run = new GameRun(data).ToBoard())
        {
            run.Do("tap NormalPopup/Ok", "wait 30", "tap cpu_101/Module/Module_Image", "tap BoosterGold",
                "tap MainMenu", "tap Setting", "tap SoundOn", "tap NoticeOn", "wait 2", "pause");
            Assert.DoesNotContain(Lines(), l => l.StartsWith("[notify] schedule")); // notices are off
            local = MonoSingleton<Game_Data_Manager>.Instance.local_save_data_;
            saved = Progress(MonoSingleton<Game_Data_Manager>.Instance.current_game_data_);
        }
        Assert.Contains("tp=2 ", saved);
        using (GameRun run = new GameRun(data))
        {
            for (int i = 0; i < 200 && !MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.vailde_data; i++)
                run.Do("wait 0.1");
            Assert.Equal(saved, Progress(MonoSingleton<Game_Data_Manager>.Instance.current_game_data_));
            Game_Local_Save_Data loaded = MonoSingleton<Game_Data_Manager>.Instance.local_save_data_;
            Assert.Equal((0, false, local.help_view_), (loaded.play_sound_, loaded.active_notication_, loaded.help_view_));
            Assert.NotEqual(0, loaded.help_view_);
            Assert.Equal(local.boost_gold_remain_time_, loaded.boost_gold_remain_time_);
            Assert.Equal(local.boost_time_reward_gold_.ToString(), loaded.boost_time_reward_gold_.ToString());
            run.Do("wait 12");
            Assert.Equal("+2", run.Screen("cpu_101/Module/Level/Text"));
            Assert.True(MonoSingleton<Event_Manager>.Instance.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Gold));
        }
        Directory.Delete(data, true);
    }

    static string Progress(Game_Data d)
    {
        return "gold=" + d.gold_ + " gem=" + d.gem_ + " tp=" + d.have_technical_point_ + " exp=" + d.exp_ + " board=" + d.board_key_
            + " battery=" + d.battery_key_ + "/" + d.remain_battery_ + " modules="
            + string.Join(",", d.save_module_map_.OrderBy(m => m.Key).Select(m => m.Key + ":" + JsonUtility.ToJson(m.Value)));
    }
}
