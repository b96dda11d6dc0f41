/*
 * Checks the game's core rules against a running game, reading the managers through their
 * singletons and through Events, Board and Data from the static GameRun import. The checks cover
 * module gold rewards, prices, chain levels and repairs; time and gold text formats and bit-flag
 * helpers; how battery faults, a bonus and the boost change signal timing and cost; a save and
 * reload through PlayerPrefs; and breakdown rolls. Most tests advance the game one second before
 * reading any manager.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>The rules the game rests on: costs and rewards, formats, signal timing, the saved game, breakdown chances.</summary>
public class RulesTests
{
    [Fact]
    public void ModuleManager_GoldWithBoosts_Costs_ChainLevels_Repairs()
    {
        using (GameRun run = new GameRun())
        {
            run.Do("wait 1");
            Module_Manager modules = MonoSingleton<Module_Manager>.Instance;
            long extra, reward, lost;
            // CPU 1 (101): 10 gold a level, level-up 20 a level, price 250, repair 30 a level.
            Assert.Equal(30, modules.GetRewardGold(101, 3, out extra));
            Assert.Equal(0, extra);
            // Bonus switch 1 adds 10% of the base: 30 + 3 = 33, and the 3 is reported as extra.
            Events.ApplayBonusSwitchBuff(1, false);
            Assert.Equal(33, modules.GetRewardGold(101, 3, out extra));
            Assert.Equal(3, extra);
            // The gold ad booster adds another full base on top of the bonus: extra 3 + 30 = 33,
            // total 30 + 33 = 63.
            Events.AddAdState(AD_BOOSTER_EVENT.Ad_Booster_Gold, false);
            Assert.Equal(63, modules.GetRewardGold(101, 3, out extra));
            Assert.Equal(33, extra);
            // An unknown module key earns nothing.
            Assert.Equal(0, modules.GetRewardGold(999, 3, out extra));
            // Level-up at level 3 is 20 × 3 = 60. Unknown keys give -1 for both the level-up price
            // and the buy price, not 0.
            Assert.Equal(new long[] { 60, -1, 250, -1 }, new[] { modules.GetNeedLevelUpGold(101, 3), modules.GetNeedLevelUpGold(999, 3), modules.GetNeedBuyGold(101), modules.GetNeedBuyGold(999) });
            // The CPU chain: max levels 10, 15, 20, 25, 30.
            Assert.Equal(new[] { 4, 30, 100, 100, 90 }, new[] { modules.TotalLevel(101, 4), modules.TotalLevel(301, 5), modules.GenerationTotalLevel(101), modules.GenerationTotalLevel(501), modules.GenerationTotalLevel(205) });

            // Repairs run here while the bonus and the gold booster from above are still on. For a
            // failure at level 2 the reward is twice the lost gold.
            Assert.True(modules.GetRepairRewardGold(101, 2, BreakdownType.Module_Failure, out reward, out lost));
            Assert.Equal(new long[] { 72, 144 }, new[] { lost, reward });
            // A delay costs and pays two thirds of a failure: 48 and 96 against 72 and 144.
            Assert.True(modules.GetRepairRewardGold(101, 2, BreakdownType.Module_Delay, out reward, out lost));
            Assert.Equal(new long[] { 48, 96 }, new[] { lost, reward });
            // A battery breakdown is not a module repair, so this returns false, as it does for an
            // unknown module.
            Assert.False(modules.GetRepairRewardGold(101, 2, BreakdownType.Battery_Heating, out reward, out lost));
            Assert.False(modules.GetRepairRewardGold(999, 2, BreakdownType.Module_Heating, out reward, out lost));
            // Failure takes twice as long to repair as heating or delay. Board flooding has no
            // module repair time and gives -1.
            Assert.Equal(new[] { 120, 60, 60, -1 }, new[] { BreakdownType.Module_Failure, BreakdownType.Module_Heating, BreakdownType.Module_Delay, BreakdownType.Board_Flooding }.Select(modules.GetRepairTime));
        }
    }

    [Fact]
    public void Welrevan_TimeAndGoldFormats_AndBitFlags()
    {
        using (GameRun run = new GameRun())
        {
            run.Do("wait 1");
            // Seconds are always two digits. Minutes and hours appear only when the value reaches
            // them, and days are not padded: 90061 s = 1 d + 1 h + 1 m + 1 s.
            Assert.Equal(new[] { "05s", "01m 05s", "01h 02m 05s", "1d 01h 01m 01s" }, new double[] { 5, 65, 3725, 90061 }.Select(Welrevan.ConvertTime));
            // Thousands get commas, and a negative amount shows as 0.
            Assert.Equal(new[] { "1,234,567", "7", "0", "0" }, new long[] { 1234567, 7, 0, -5 }.Select(Welrevan.ConvertGold));
        }
        // These static helpers need no running game. IsState is true when the value and mask share
        // any bit: 5 (101) and 6 (110) share 4; 5 and 2 share none.
        Assert.True(Welrevan.IsState(5, 4) && Welrevan.IsState(5, 6) && !Welrevan.IsState(5, 2));
        // AddState sets bits (5|2 = 7, and 4 is already set); SubState clears them (5 without 4 =
        // 1, and 2 was never set).
        Assert.Equal(new[] { 7, 5, 1, 5 }, new[] { Welrevan.AddState(5, 2), Welrevan.AddState(5, 4), Welrevan.SubState(5, 4), Welrevan.SubState(5, 2) });
    }

    [Fact]
    public void CommonValue_SignalIntervalAndCost_FollowBonusBatteryFaultsAndBoost()
    {
        using (GameRun run = new GameRun().ToBoard())
        {
            CommonValue common = Singleton<CommonValue>.Instance;
            Battery battery = Board.battery_;
            // Board 1: a signal every 3 s for 1 capacity.
            Assert.Equal(3f, common.Signal_Interval, 3);
            Assert.Equal(1, common.signal_cost_);
            // Bonus switch 2 divides the interval by 1.1: 3 / 1.1 ≈ 2.727 s.
            Events.ApplayBonusSwitchBuff(2, false);
            Assert.Equal(3f / 1.1f, common.Signal_Interval, 3);
            // A delay fault doubles the interval and keeps the bonus divisor.
            battery.OnDelay();
            Assert.Equal(6f / 1.1f, common.Signal_Interval, 3);
            // Heating doubles the cost from 1 to 2 and leaves the interval alone.
            battery.OnHeating();
            Assert.Equal(2, common.signal_cost_);
            // The boost adds one more capacity a signal, and turning it off takes back only that
            // one. The delay interval is unchanged throughout.
            battery.BatteryBoostOn();
            Assert.Equal(3, common.signal_cost_);
            battery.BatteryBoostOff();
            Assert.Equal(2, common.signal_cost_);
            Assert.Equal(6f / 1.1f, common.Signal_Interval, 3);
        }
    }

    /// <summary>
    /// Stands in for a restart inside the same run: it drops the loaded data, then reads the saved
    /// game and the game data again.
    /// </summary>
    static void Reload(Game_Data_Manager data)
    {
        data.LoadDataClear();
        data.LoadSavedGameData();
        data.LoadGameData();
    }

    [Fact]
    public void GameData_SavedToEncryptedPrefs_LoadsBack_AChangedValueReadsAsDefault()
    {
        using (GameRun run = new GameRun(offline: true).ToBoard())
        {
            Game_Data_Manager data = MonoSingleton<Game_Data_Manager>.Instance;
            Data.gold_ = 12345;
            Data.save_module_map_["cpu"].current_level_ = 7;
            data.SaveGameDataAll(false, false);
            Reload(data);
            Assert.Equal(12345, Data.gold_);
            Assert.Equal(7, Data.save_module_map_["cpu"].current_level_);
            // The saved module map holds exactly these four module keys.
            Assert.Equal(new[] { "camera", "cpu", "ram", "speaker" }, Data.save_module_map_.Keys.OrderBy(k => k));

            string key = "growphone_my_data_v1.5_";
            // Edits the stored text directly so that only the gold digits change.
            PlayerPrefs.SetString(key, PlayerPrefs.GetString(key).Replace("12345", "99999"));
            Reload(data);
            // The changed gold falls back to 100 while the untouched cpu level still loads as 7,
            // so the load rejects the altered value only.
            Assert.Equal(100, Data.gold_);
            Assert.Equal(7, Data.save_module_map_["cpu"].current_level_);
        }
    }

    [Fact]
    public void EventManager_BreakdownRollFollowsWeights_ErrorChancesShiftAndUndo()
    {
        using (GameRun run = new GameRun())
        {
            run.Do("wait 1");
            // Reflection reads the private map of extra chance each breakdown type has had added.
            Dictionary<BreakdownType, int> added = (Dictionary<BreakdownType, int>)typeof(Event_Manager)
                .GetField("event_add_map_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Events);
            // Loads generation 1's breakdown weights.
            Events.SetEventData(1);
            // Generation 1's weights add up to 1,000 of 10,000: about one roll in ten breaks something.
            int broken = Enumerable.Range(0, 4000).Count(i => Events.IsPhoneFailureEvent() != BreakdownType.None_Type);
            // 4,000 rolls at one in ten give about 400, so the range is ±100.
            Assert.InRange(broken, 300, 500);

            // Adding Module_Heating and then Battery_Heating leaves 1,000 on Battery_Heating and
            // 200 on Module_Delay.
            Events.UpdateAddErrorChance(BreakdownType.Module_Heating, true);
            Events.UpdateAddErrorChance(BreakdownType.Battery_Heating, true);
            Assert.Equal(new[] { 1000, 200 }, new[] { added[BreakdownType.Battery_Heating], added[BreakdownType.Module_Delay] });
            // Flooding adds 250 to failure and raises delay from 200 to 300, but adds nothing to
            // itself.
            Events.UpdateAddErrorChance(BreakdownType.Board_Flooding, true);
            Assert.Equal(new[] { 250, 300, 0 }, new[] { added[BreakdownType.Module_Failure], added[BreakdownType.Module_Delay], added[BreakdownType.Board_Flooding] });
            // Removing flooding once and Module_Heating twice takes failure and battery heating
            // back to 0, while delay keeps 200.
            Events.UpdateAddErrorChance(BreakdownType.Board_Flooding, false);
            Events.UpdateAddErrorChance(BreakdownType.Module_Heating, false);
            Events.UpdateAddErrorChance(BreakdownType.Module_Heating, false);
            Assert.Equal(new[] { 0, 0, 200 }, new[] { added[BreakdownType.Module_Failure], added[BreakdownType.Battery_Heating], added[BreakdownType.Module_Delay] });

            // 10,000 extra on failure fills the whole 10,000 range, so every roll must come out as
            // failure.
            Events.ErrorEventAddChance(BreakdownType.Module_Failure, 10000);
            Assert.All(Enumerable.Range(0, 100), i => Assert.Equal(BreakdownType.Module_Failure, Events.IsPhoneFailureEvent()));
        }
    }
}
