/*
 * Plays the timed and money features of a started game and checks what the screen, the board and
 * the printed lines show. Times of day are set through Time_Manager.Offset, either by At or by
 * adding to it between a pause and a resume. This lets the game see a later clock without real
 * waiting. Tests that restart the game share a folder from NewDataDir and delete it themselves,
 * since a run given a folder does not own it.
 */
using System;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>Happy hours, the event banner, the gold loan, help tips, auto play, the offline reward.</summary>
public class EventsLoanTests
{
    /// <summary>The clock offset that puts the wall clock ten minutes past the given hour today.</summary>
    static TimeSpan At(int hour)
    {
        // Example: at 15:00 now, At(8) is minus 6 h 50 min.
        return DateTime.Today.AddHours(hour).AddMinutes(10) - DateTime.Now;
    }

    static string Shown(GameRun run, string path, string text, int max)
    {
        // Polls in 1-second steps, at most max of them. The last screen line is returned whether
        // or not the text came, so a failed equality check shows what was actually there.
        run.Until(() => (run.Screen(path) ?? "").Contains(text), 1, max);
        return run.Screen(path);
    }

    [Fact]
    public void HappyHours_NoticeAlarmAndBatteryBonus_ThenEndNotice()
    {
        using (GameRun run = new GameRun(clock: At(8)).OnBoard())
        {
            run.Do("wait 4");
            Battery battery = Board.battery_;
            int base_cap = battery.Battery_Init_Max_Capacity;
            // At ten past eight a happy hour is running, and it doubles the battery's maximum.
            Assert.Equal(2 * base_cap, battery.Battery_Max_Capacity);
            run.Do("wait 4", "tap EventAlarm");
            Assert.Contains("until 9:00", run.Screen("NoticeAutoHidePopup/Content"));

            // Ten past nine is past that hour's end. The end notice must appear within 70 steps,
            // and the capacity returns to its base.
            Time_Manager.Offset = At(9);
            Assert.Equal("Happy hour is over.", Shown(run, "NoticeAutoHidePopup/Content", "over", 70));
            Assert.Equal(base_cap, battery.Battery_Max_Capacity);
            Assert.StartsWith("refused: EventAlarm: inactive", run.Do("tap EventAlarm"));

            Time_Manager.Offset = At(12);
            Assert.Contains("until 13:00", Shown(run, "NoticeAutoHidePopup/Content", "13:00", 70));
            // The noon happy hour adds half again: a base of 100 gives 150, with integer division
            // dropping any odd half.
            Assert.Equal(base_cap * 3 / 2, battery.Battery_Max_Capacity);
            // Emptying the battery keeps the following charge from being cut off at the maximum.
            battery.Current_Capacity = 0;
            run.Do("wait 4");
            int before = battery.Current_Capacity;
            run.Do("wait 3.1");
            // The charge gained over the next 3.1 seconds must be one fixed charge with the same
            // 3/2 bonus.
            Assert.Equal(Singleton<CommonValue>.Instance.fixed_battery_charge_value_ * 3 / 2, battery.Current_Capacity - before);
        }
    }

    [Fact]
    public void EventBanner_ShownEachStart_UntilNotTodayTickedThatDay()
    {
        string data = NewDataDir();
        using (GameRun run = new GameRun(data).ToBoard())
        {
            Assert.Equal("isOn=False", run.Screen("EventBanner/BannerNotToday"));
            run.Do("tap BannerNotToday", "tap BannerClose", "pause");
            Assert.Null(run.Screen("EventBanner/BannerNotToday"));
        }
        using (GameRun run = new GameRun(data))
        {
            // A restart on the same folder on the same day must not show the banner.
            run.Do("wait 17");
            Assert.Null(run.Screen("EventBanner/BannerNotToday"));
        }
        // With the clock one day later the banner returns, and closing it without the tick just
        // hides it.
        using (GameRun run = new GameRun(data, clock: TimeSpan.FromDays(1)))
        {
            run.Do("wait 17");
            Assert.Equal("isOn=False", run.Screen("EventBanner/BannerNotToday"));
            run.Do("tap BannerClose");
            Assert.Null(run.Screen("EventBanner/BannerNotToday"));
        }
        System.IO.Directory.Delete(data, true);
    }

    [Fact]
    public void GoldLoan_GivesGoldAndDebt_RepaidFromIncome_SecondLoanRefused()
    {
        using (GameRun run = new GameRun().OnBoard())
        {
            run.Do("tap LoanButton");
            Assert.Contains("500,000", run.Screen("NormalPopup/Content"));
            long gold = Board.Current_Have_Gold;
            run.Do("tap NormalPopup/Yes");
            Assert.Equal(gold + 500000, Board.Current_Have_Gold);
            // The debt shown is 550,000 for the 500,000 lent.
            Assert.Equal("550,000", run.Screen("Hud/LoanGoldText"));

            run.Do("wait 10");
            // Ten seconds of income pay part of the debt back, but not all of it.
            Assert.InRange(Board.Current_Have_LoanGold, 1, 549999);
            Assert.Equal(Welrevan.ConvertGold(Board.Current_Have_LoanGold), run.Screen("Hud/LoanGoldText"));

            gold = Board.Current_Have_Gold;
            run.Do("tap LoanButton");
            Assert.Equal("You must repay your current loan first.", run.Screen("NormalPopup/Content"));
            run.Do("tap NormalPopup/Ok");
            // The refused second loan leaves gold as it was.
            Assert.Equal(gold, Board.Current_Have_Gold);

            // A debt of 1 is cleared by the next income. That also ends the loan state and removes
            // the HUD debt text.
            Board.Current_Have_LoanGold = 1;
            run.Do("wait 10");
            Assert.Equal(0, Board.Current_Have_LoanGold);
            Assert.False(Board.IsPhoneState(Phone_State.Phone_Loan_State));
            Assert.Null(run.Screen("Hud/LoanGoldText"));
        }
    }

    [Fact]
    public void HelpTips_EachAddedOnceAtItsMilestone_ClosedOneByOne_BoardHidesWhenEmpty()
    {
        using (GameRun run = new GameRun().OnBoard())
        {
            GameObject help = MonoSingleton<UI_Manager>.Instance.help_board_.gameObject;
            // The first tip on the board is the level-up one, and closing the only tip hides the
            // help board.
            Assert.Equal("Level up", run.Screen("ListViewTextHelpItem(Clone)/Title"));
            run.Do("tap ListViewTextHelpItem(Clone)/Close", "wait 1");
            Assert.False(help.activeSelf);

            // Enough gold brings the new-module tip.
            Board.Current_Have_Gold = 100000;
            run.Do("wait 1");
            Assert.Equal("New module", run.Screen("ListViewTextHelpItem(Clone)/Title"));
            run.Do("tap ListViewTextHelpItem(Clone)/Close", "wait 1");
            Assert.False(help.activeSelf);

            // Five level-ups take the cpu from +1 to +6, which brings the module-info tip.
            for (int i = 0; i < 5; i++)
                run.Do("tap cpu_101/Module/Module_Image", "wait 1");
            Assert.Equal("+6", run.Screen("cpu_101/Module/Level/Text"));
            Assert.Equal("Module info", run.Screen("ListViewTextHelpItem(Clone)/Title"));
            run.Do("tap ListViewTextHelpItem(Clone)/Close", "wait 1");
            Assert.False(help.activeSelf);
        }
    }

    [Fact]
    public void AutoPlayButton_SwitchesAutoPlay_BoardPlaysItself()
    {
        using (GameRun run = new GameRun().OnBoard())
        {
            run.Do("tap AutoPlayButton");
            Assert.True(Singleton<CommonValue>.Instance.auto_play);
            // Four minutes of auto play must have levelled the cpu and bought the camera. It must
            // also have moved past battery key 11 and filled the bonus list.
            run.Do("wait 240");
            Assert.NotEqual("+1", run.Screen("cpu_101/Module/Level/Text"));
            Assert.NotNull(run.Screen("camera_103/Module/Level/Text"));
            Assert.NotEqual(11, Data.battery_key_);
            Assert.NotNull(run.Screen("BonusList/ScrollView/Items/ListViewTextItem(Clone)/Value"));
            run.Do("tap AutoPlayButton");
            Assert.False(Singleton<CommonValue>.Instance.auto_play);
        }
    }

    [Fact]
    public void OfflineReward_AfterRestartOrLongPause_NormalOnceDoubleTwice()
    {
        string data = NewDataDir();
        using (GameRun run = new GameRun(data).OnBoard())
            run.Do("wait 10", "pause");
        using (GameRun run = new GameRun(data, clock: TimeSpan.FromMinutes(40)))
        {
            run.Do("wait 17");
            // The popup shows the reward with thousands separators, which are stripped before
            // parsing.
            long reward = long.Parse(run.Screen("RewardPopup/Content").Replace(",", ""));
            Assert.True(reward > 0);
            long gold = Board.Current_Have_Gold;
            run.Do("tap RewardPopup/Normal");
            Assert.Equal(gold + reward, Board.Current_Have_Gold);

            long gem = Board.Current_Have_Gem;
            run.Do("pause", "wait 1");
            // Moving the clock 40 minutes while paused brings the reward popup back on resume,
            // without a restart.
            Time_Manager.Offset += TimeSpan.FromMinutes(40);
            run.Do("resume", "wait 2");
            reward = long.Parse(run.Screen("RewardPopup/Content").Replace(",", ""));
            gold = Board.Current_Have_Gold;
            run.Do("tap RewardPopup/Double");
            Assert.Equal(gold + 2 * reward, Board.Current_Have_Gold);
            // Doubling this time costs 200 gems.
            Assert.Equal(gem - 200, Board.Current_Have_Gem);

            // With 100 gems, fewer than the 200 a double costs, the double goes through an ad
            // instead. The gold is still doubled, and the gems stay at 100.
            Board.Current_Have_Gem = 100;
            run.Do("wait 2", "pause", "wait 1");
            Time_Manager.Offset += TimeSpan.FromMinutes(40);
            run.Do("resume", "wait 2");
            reward = long.Parse(run.Screen("RewardPopup/Content").Replace(",", ""));
            gold = Board.Current_Have_Gold;
            Assert.Contains("[ad]", run.Do("tap RewardPopup/Double", "wait 2"));
            Assert.Equal(gold + 2 * reward, Board.Current_Have_Gold);
            Assert.Equal(100, Board.Current_Have_Gem);
        }
        System.IO.Directory.Delete(data, true);
    }
}
