using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>Jobs 13, 14 and 17: the ad boosters, breakdowns and repairs, the bonus switch.</summary>
public class EventJobsTests
{
    static MainBoard Board { get { return MonoSingleton<Board_Manager>.Instance.main_board_; } }
    static Event_Manager Events { get { return MonoSingleton<Event_Manager>.Instance; } }
    static string L(string key) { return MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue(key); }

    /// <summary>A first run on the board with the gem gift closed; breakdowns are kept away unless wanted.</summary>
    static GameRun OnBoard(string data = null, int seed = 7, bool breakdowns = false)
    {
        GameRun run = new GameRun(data, seed: seed);
        if (!breakdowns)
            Singleton<CommonValue>.Instance.failure_event_check_time_ = 1e6f;
        run.ToBoard().Do("tap NormalPopup/Ok");
        return run;
    }

    /// <summary>The size of a scrollbar (a booster's bar) as `show` prints it.</summary>
    static float Size(GameRun run, string bar)
    {
        string line = run.Screen(bar);
        return float.Parse(line.Substring(line.IndexOf("size=") + 5), CultureInfo.InvariantCulture);
    }

    [Fact]
    public void Boosters_FreeTapAppliesAtOnce_RunsDownThenCoolsDown_CooldownTapTakesGemsOrAnAd_RestoredAfterRestart()
    {
        string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-boost-" + System.Guid.NewGuid().ToString("N"));
        using (GameRun run = OnBoard(data))
        {
            long gold = Board.Current_Have_Gold;
            run.Do("tap BoosterGold", "wait 9");
            Assert.Equal(gold + 2 * 22, Board.Current_Have_Gold);                 // cpu 10 and ram 12 a gauge, doubled
            int capacity = Board.battery_.Current_Capacity;
            run.Do("tap BoosterSignal", "wait 9");
            Assert.Equal(capacity - 6 * Singleton<CommonValue>.Instance.signal_cost_, Board.battery_.Current_Capacity);   // two signals an interval
            Assert.NotNull(GameObject.Find("BoardBooster"));
            run.Do("tap BoosterBattery");
            Assert.Contains("/<color=silver>200</color>", run.Screen("CapacityViewer/CapacityText"));
            Assert.InRange(Size(run, "BoosterGold/ApplyCool"), 0.8f, 0.9f);       // 18 of 120 s gone

            run.Do("wait 103");
            Assert.Equal("isOn=False", run.Screen("Hud/BoosterGold"));
            Assert.False(Events.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Gold));
            Assert.Equal(0f, Size(run, "BoosterGold/ApplyCool"));
            Assert.InRange(Size(run, "BoosterGold/Cool"), 0.01f, 0.05f);          // the 2-hour cooldown has begun

            long gems = Board.Current_Have_Gem;
            run.Do("tap BoosterGold");
            Assert.Equal(string.Format(L("point_message_04"), 300), run.Screen("NormalPopup/AdText"));
            run.Do("tap NormalPopup/Yes", "wait 1");
            Assert.Contains("[server] gem log uid=local-player-1 jewel=" + (gems - 300), string.Join("\n", Host.Device.Lines));   // then a level-up's gems
            Assert.True(Events.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Gold));

            run.Do("wait 69");
            Assert.False(Events.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Elec));
            Board.Current_Have_Gem = 299;
            run.Do("tap BoosterSignal");
            Assert.Equal(L("ad_message_04"), run.Screen("NormalPopup/AdText"));
            run.Do("tap NormalPopup/Yes");
            Assert.False(Events.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Elec));
            Assert.Contains("[ad] rewarded video watched", run.Do("wait 30"));
            Assert.Equal(299, Board.Current_Have_Gem);
            Assert.True(Events.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Elec));
        }
        using (GameRun run = new GameRun(data).ToBoard())
        {
            Assert.True(Events.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Elec));
            Assert.NotNull(GameObject.Find("BoardBooster"));
            Assert.InRange(Size(run, "BoosterSignal/ApplyCool"), 0.7f, 0.8f);   // 150 of 180 s left at the quit, less the loading
        }
        System.IO.Directory.Delete(data, true);
    }

    [Fact]
    public void BonusSwitch_AppearsEvery30s_TapRaisesTheStepWithItsBuffs_MissedItHidesAndTheStepFalls()
    {
        using (GameRun run = OnBoard())
        {
            for (int i = 0; i < 40 && GameObject.Find("BonusSwitch") == null; i++)
                run.Do("wait 1");
            run.Do("tap BonusSwitch");
            Assert.Equal(string.Format(L("bonus_switch_popup_title"), 1) + "\\n" + string.Format(L("bonus_switch_popup_text01"), 10),
                run.Screen("NoticeAutoHidePopup/Content"));
            Assert.Contains("GOLD", run.Screen("BonusList/ScrollView/Items/ListViewTextItem(Clone)/Value"));
            Assert.Equal(10, Events.GetBonusSwitchBuffValue(Buff_Type.add_gold));
            Assert.Null(GameObject.Find("BonusSwitch"));

            run.Do("wait 29");
            Assert.Null(GameObject.Find("BonusSwitch"));
            run.Do("wait 2");
            Assert.NotNull(GameObject.Find("BonusSwitch"));
            run.Do("wait 10.5");                                              // missed: it hides, the step falls to 0
            Assert.Null(GameObject.Find("BonusSwitch"));
            Assert.Equal(0, Events.GetBonusSwitchBuffValue(Buff_Type.add_gold));
            Assert.DoesNotContain("BonusList", run.Do("show"));

            for (int i = 0; i < 40 && GameObject.Find("BonusSwitch") == null; i++)
                run.Do("wait 1");
            run.Do("tap BonusSwitch");
            Assert.StartsWith(string.Format(L("bonus_switch_popup_title"), 1), run.Screen("NoticeAutoHidePopup/Content"));
        }
    }
}
