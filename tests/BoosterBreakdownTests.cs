/*
 * Runs the game with fixed seeds, and with breakdowns off where they would interfere, to check the
 * ad boosters, the breakdowns of modules, board and battery with their repairs, and the bonus
 * switch. Tests drive taps and waits through GameRun, read screen lines with run.Screen, and read
 * game state through Board, Events and the singletons. They wait for random events with run.Until.
 * The booster test keeps one data folder across two runs to check that a booster survives a
 * restart, then deletes it.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>The ad boosters, breakdowns and repairs, the bonus switch.</summary>
public class BoosterBreakdownTests
{
    /// <summary>The size of a scrollbar (a booster's bar) as `show` prints it.</summary>
    static float Size(GameRun run, string bar)
    {
        // Parses the number after "size=" with the invariant culture, so "size=0.85" gives 0.85
        // whatever the system locale.
        string line = run.Screen(bar);
        return float.Parse(line.Substring(line.IndexOf("size=") + 5), CultureInfo.InvariantCulture);
    }

    [Fact]
    public void Boosters_FreeTapAppliesAtOnce_RunsDownThenCoolsDown_CooldownTapTakesGemsOrAnAd_RestoredAfterRestart()
    {
        string data = NewDataDir();
        using (GameRun run = new GameRun(data, seed: 7, breakdowns: false).OnBoard())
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

            // The gold booster was tapped 121 s ago (9 + 9 + 103), past its 120 s, so it has ended
            // and its cooldown runs.
            run.Do("wait 103");
            Assert.Equal("isOn=False", run.Screen("Hud/BoosterGold"));
            Assert.False(Events.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Gold));
            Assert.Equal(0f, Size(run, "BoosterGold/ApplyCool"));
            Assert.InRange(Size(run, "BoosterGold/Cool"), 0.01f, 0.05f);          // the 2-hour cooldown has begun

            long gems = Board.Current_Have_Gem;
            run.Do("tap BoosterGold");
            // During the cooldown, a tap offers to buy the booster for 300 gems.
            Assert.Equal(string.Format(L("point_message_04"), 300), run.Screen("NormalPopup/AdText"));
            run.Do("tap NormalPopup/Yes");
            Assert.True(run.Until(() => Printed("[server] gem log uid=local-player-1 jewel=" + (gems - 300)), 0.1));   // then a level-up's gems
            Assert.True(Events.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Gold));

            // The signal booster, tapped 9 s in, has now run 9 + 103 + 69 = 181 s, past its 180 s.
            run.Do("wait 69");
            Assert.False(Events.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Elec));
            // 299 gems is one short of 300, so an ad is offered instead and the gems stay.
            Board.Current_Have_Gem = 299;
            run.Do("tap BoosterSignal");
            Assert.Equal(L("ad_message_04"), run.Screen("NormalPopup/AdText"));
            run.Do("tap NormalPopup/Yes");
            // The booster applies only once the video has been watched.
            Assert.False(Events.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Elec));
            Assert.Contains("[ad] rewarded video watched", run.Do("wait 30"));
            Assert.Equal(299, Board.Current_Have_Gem);
            Assert.True(Events.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Elec));
        }
        // A second run on the same data folder finds the signal booster still applied.
        using (GameRun run = new GameRun(data).ToBoard())
        {
            Assert.True(Events.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Elec));
            Assert.NotNull(GameObject.Find("BoardBooster"));
            Assert.InRange(Size(run, "BoosterSignal/ApplyCool"), 0.7f, 0.8f);   // 150 of 180 s left at the quit, less the loading
        }
        System.IO.Directory.Delete(data, true);
    }

    /// <summary>
    /// Formats the localized line for key with value, for comparing popup text.
    /// </summary>
    static string Line(string key, object value) { return string.Format(L(key), value); }

    [Fact]
    public void Breakdowns_ModuleFault_RepairPopup_TimedRepairShowsProgressThenPays_BatteryFaultRepairsItselfInTime()
    {
        using (GameRun run = new GameRun(seed: 28).OnBoard())
        {
            Module module = null;
            // Seed 28 makes a module break within the wait; the module is kept for the later
            // checks.
            Assert.True(run.Until(() => (module = Board.active_module_data_map_.Values.FirstOrDefault(m => m.IsBreakdown())) != null, 5, 120));
            string name = module.transform.parent.name;
            Assert.NotNull(GameObject.Find(name + "/Module/IconWarning"));
            // The module's state gives the breakdown type used to look up the reward and the
            // repair time.
            BreakdownType type = module.IsState(ModuleStateValue.BreakDown) ? BreakdownType.Module_Failure
                : module.IsState(ModuleStateValue.Delay) ? BreakdownType.Module_Delay : BreakdownType.Module_Heating;
            long normal, ad;
            MonoSingleton<Module_Manager>.Instance.GetRepairRewardGold(module.Save_module_Data.module_key_, module.Save_module_Data.current_level_, type, out ad, out normal);
            int repair = MonoSingleton<Module_Manager>.Instance.GetRepairTime(type);

            run.Do("tap " + name + "/Module/Module_Image");
            string content = run.Screen("WarningPopup/Content");
            Assert.Contains(Line("auto_repair_time", Welrevan.ConvertTime(Events.GetAutoRepairTime(type))), content);
            Assert.Contains(Line("repair_time", Welrevan.ConvertTime(repair)), content);
            // The two reward lines are joined by the characters \ and n, as the screen line shows
            // them.
            Assert.Contains(Line("repair_reward_normal", Welrevan.ConvertGold(normal)) + "\\n" + Line("repair_reward_ad", Welrevan.ConvertGold(ad)), content);
            // Cancel starts the timed repair; at half its time the gauge shows 0.5, e.g. after 30
            // s of a 60 s repair.
            run.Do("tap WarningPopup/Cancel", "wait " + repair / 2);
            Assert.True(module.IsRepair());
            Assert.NotNull(GameObject.Find(name + "/Module/IconRepair"));
            Assert.Equal("value=0.5", run.Screen(name + "/Module/Gauge"));
            // The rest of the time plus 0.5 s ends the repair, and the normal reward, not the ad
            // one, floats up.
            string shown = run.Do("wait " + (repair / 2 + 0.5), "show");
            Assert.False(module.IsBreakdown() || module.IsRepair());
            Assert.Contains("Object_MoveText(Clone)/Text: " + Welrevan.ConvertGold(normal), shown);

            Battery battery = Board.battery_;
            // The same run then waits for the battery to break down, which here means overheating.
            Assert.True(run.Until(() => battery.IsBreakdownState(), 5, 180));
            Assert.NotNull(GameObject.Find("Battery/Buttons/repair_button"));
            Assert.True(battery.IsState(Battery_State.Battery_State_Heating));
            Assert.Equal((int)(2 * Board.Signal_Cost), Singleton<CommonValue>.Instance.signal_cost_);   // a hot battery pays double a signal
            // Six seconds before its auto-repair time the battery is still broken; 6 s later it
            // has mended itself and the signal cost is back to the base cost.
            run.Do("wait " + (Events.GetAutoRepairTime(BreakdownType.Battery_Heating) - 6));
            Assert.True(battery.IsBreakdownState());
            run.Do("wait 6");
            Assert.False(battery.IsBreakdownState());
            Assert.Null(GameObject.Find("Battery/Buttons/repair_button"));
            Assert.Equal((int)Board.Signal_Cost, Singleton<CommonValue>.Instance.signal_cost_);
        }
    }

    [Fact]
    public void Breakdowns_BoardFault_TimedRepairClearedByAnAd_BatteryFaultAdRepairAtOnceWithTheAdReward()
    {
        // Seed 23 breaks the board with a cracked screen within the wait.
        using (GameRun run = new GameRun(seed: 23).OnBoard())
        {
            Assert.True(run.Until(() => Board.IsBreakdown(), 5, 120));
            Assert.True(Board.IsPhoneState(Phone_State.Phone_Screen_Breakage_State));
            Assert.Contains("blocks no raycasts", run.Do("tap cpu_101/Module/Module_Image"));   // a broken screen takes no taps
            run.Do("tap BoardBreakdownButton");
            Assert.Equal(L("breakdown_board_type_002"), run.Screen("WarningPopup/Title"));
            // Cancel starts the timed board repair; 10 s later it is under way and the breakdown
            // button is gone.
            run.Do("tap WarningPopup/Cancel", "wait 10");
            Assert.True(Board.IsRepair());
            Assert.Null(GameObject.Find("BoardBreakdownButton"));
            long gold = Board.Current_Have_Gold;
            // Tapping the repair offers to remove the time for an ad; the interstitial ends the
            // repair at once and pays gold.
            run.Do("tap BoardRepair");
            Assert.Equal(L("repair_time_remove"), run.Screen("WarningPopup/Content"));
            Assert.Contains("[ad] interstitial shown", run.Do("tap WarningPopup/Ok", "wait 2"));
            Assert.False(Board.IsBreakdown() || Board.IsRepair());
            Assert.Null(GameObject.Find("BoardRepair"));
            Assert.True(Board.Current_Have_Gold > gold);

            Battery battery = Board.battery_;
            Assert.True(run.Until(() => battery.IsBreakdownState(), 5, 180));
            run.Do("tap Battery/Buttons/repair_button");
            // Line with an empty value gives the ad reward's label, and what follows it in the
            // content is the reward amount.
            string content = run.Screen("WarningPopup/Content"), prefix = "\\n" + Line("repair_reward_ad", "");
            string reward = content.Substring(content.IndexOf(prefix) + prefix.Length);
            Assert.Contains("[ad] interstitial shown", run.Do("tap WarningPopup/Ok", "wait 1.2"));
            Assert.False(battery.IsBreakdownState() || battery.IsState(Battery_State.Battery_State_Repair));
            Assert.Contains("Object_MoveText(Clone)/Text: " + reward, run.Do("show"));     // paid at once: the ad reward
        }
    }

    [Fact]
    public void BonusSwitch_AppearsEvery30s_TapRaisesTheStepWithItsBuffs_MissedItHidesAndTheStepFalls()
    {
        using (GameRun run = new GameRun(seed: 7, breakdowns: false).OnBoard())
        {
            Assert.True(run.Until(() => GameObject.Find("BonusSwitch") != null, 1, 40));
            Vector3 place = GameObject.Find("BonusSwitch").transform.localPosition;
            run.Do("tap BonusSwitch");
            // The first tap raises the step to 1, with a gold buff of 10 shown and in force.
            Assert.Equal(string.Format(L("bonus_switch_popup_title"), 1) + "\\n" + string.Format(L("bonus_switch_popup_text01"), 10),
                run.Screen("NoticeAutoHidePopup/Content"));
            Assert.Contains("GOLD", run.Screen("BonusList/ScrollView/Items/ListViewTextItem(Clone)/Value"));
            Assert.Equal(10, Events.GetBonusSwitchBuffValue(Buff_Type.add_gold));
            Assert.Null(GameObject.Find("BonusSwitch"));

            // A new switch shows in another place 31 s after the tap: after 29 s there is still
            // none, and after 2 more it has appeared.
            run.Do("wait 29");
            Assert.Null(GameObject.Find("BonusSwitch"));
            run.Do("wait 2");
            Assert.NotEqual(place, GameObject.Find("BonusSwitch").transform.localPosition);
            run.Do("wait 10.5");                                              // missed: it hides, the step falls to 0
            Assert.Null(GameObject.Find("BonusSwitch"));
            Assert.Equal(0, Events.GetBonusSwitchBuffValue(Buff_Type.add_gold));
            Assert.DoesNotContain("BonusList", run.Do("show"));

            // After the miss, the next tap starts again from step 1.
            Assert.True(run.Until(() => GameObject.Find("BonusSwitch") != null, 1, 40));
            run.Do("tap BonusSwitch");
            Assert.StartsWith(string.Format(L("bonus_switch_popup_title"), 1), run.Screen("NoticeAutoHidePopup/Content"));
        }
    }
}
