/*
 * Checks the modules on the board, and the tutorial window, through a game started with seed 7 and
 * with breakdowns turned off. Module objects are taken from the board's active module map by key.
 * Gold, TP, exp and gauge values are read from the board and from each module's save data, then
 * compared with the screen lines. Costs, payments and TP rewards are checked as exact numbers.
 * Waits and Until polls let signals, income and animations run their course between the checks.
 */
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>The tutorial window, idle income and the modules (level-up, change, buy, info popup, income overlay).</summary>
public class ModuleTests
{
    /// <summary>
    /// Looks a module up by its current key; after a change, the same object is found under the new
    /// key.
    /// </summary>
    static Module Mod(int key) { return Board.active_module_data_map_[key]; }

    [Fact]
    public void Tutorial_PagesBackAndForth_EndsAskOnlyAtTheEdges_YesCloses()
    {
        using (GameRun run = new GameRun(seed: 7, breakdowns: false).OnBoard())
        {
            Assert.NotNull(run.Screen("TutorialWindow/Page1/Text"));
            // Before on the first page gives a notice instead of paging.
            run.Do("tap TutorialWindow/Before");
            Assert.Equal(L("tutorial_first_page_desc"), run.Screen("NormalPopup/Content"));
            // After Ok, two Nexts reach page 3, and only the current page is shown.
            run.Do("tap NormalPopup/Ok", "tap TutorialWindow/Next", "tap TutorialWindow/Next");
            Assert.NotNull(run.Screen("TutorialWindow/Page3/Text"));
            Assert.Null(run.Screen("TutorialWindow/Page2/Text"));
            run.Do("tap TutorialWindow/Before");
            Assert.NotNull(run.Screen("TutorialWindow/Page2/Text"));
            run.Do("tap TutorialWindow/Next", "tap TutorialWindow/Next");
            // Next on the last page asks whether to close, and No keeps page 3 open.
            Assert.Equal(L("tutorial_close_desc"), run.Screen("NormalPopup/Content"));
            run.Do("tap NormalPopup/No");
            Assert.NotNull(run.Screen("TutorialWindow/Page3/Text"));
            // Yes closes the window entirely.
            run.Do("tap TutorialWindow/Next", "tap NormalPopup/Yes", "wait 0.5");
            Assert.DoesNotContain("TutorialWindow/", run.Do("show"));
        }
    }

    [Fact]
    public void IdleIncome_EverySignalFillsAGaugeStep_FullGaugePaysGoldWithFloatingText_GoldRaisesExp()
    {
        using (GameRun run = new GameRun(seed: 7, breakdowns: false).OnBoard())
        {
            Singleton<CommonValue>.Instance.exp_gold_ = 5;    // tuning: every 5 gold of a gain is one exp
            Module cpu = Mod(101);
            // The starting battery and cpu gauge, taken before the first signal.
            int capacity = Board.battery_.Current_Capacity, cpu_gauge = cpu.Save_module_Data.current_supply_gauge_;
            run.Do("wait 3");
            // One signal costs signal_cost_ from the battery.
            Assert.Equal(capacity - Singleton<CommonValue>.Instance.signal_cost_, Board.battery_.Current_Capacity);
            // Each signal fills one of three gauge steps; from 2 it wraps to 0, having paid.
            Assert.Equal((cpu_gauge + 1) % 3, cpu.Save_module_Data.current_supply_gauge_);
            // The gauge shows steps divided by 3, so 1 step reads value=0.333.
            Assert.Equal(string.Format("value={0:0.###}", cpu.Save_module_Data.current_supply_gauge_ / 3f), run.Screen("cpu_101/Module/Gauge"));
            long gold = Board.Current_Have_Gold;
            int exp = Board.Current_Exp;
            // Plays in 0.1-second steps until the first payment lands.
            Assert.True(run.Until(() => Board.Current_Have_Gold != gold, 0.1));
            long paid = Board.Current_Have_Gold - gold;
            Assert.True(paid == 10 || paid == 12);    // cpu or ram at level 1
            Assert.Contains("Object_MoveText(Clone)/Text: " + paid, run.Do("show"));
            Assert.Equal((gold + paid).ToString(), run.Screen("Hud/GoldText"));
            // At 5 gold per exp, both 10 and 12 must give exactly 2 exp.
            Assert.Equal(exp + 2, Board.Current_Exp);
            // three signals: each 3-step gauge fills once and pays (10 + 12)
            run.Do("wait 9");
            Assert.Equal(gold + paid + 22, Board.Current_Have_Gold);
        }
    }

    [Fact]
    public void LevelUp_TapSpendsCostRaisesLabelAndTp_TapWithoutGoldDoesNothing()
    {
        using (GameRun run = new GameRun(seed: 7, breakdowns: false).OnBoard())
        {
            Module cpu = Mod(101);
            long gold = Board.Current_Have_Gold;
            Assert.True(cpu.icon_levelup_.activeSelf);
            run.Do("tap cpu_101/Module/Module_Image");
            // The first level-up costs 20 and gives 2 TP.
            Assert.Equal(gold - 20, Board.Current_Have_Gold);
            Assert.Equal("+2", run.Screen("cpu_101/Module/Level/Text"));
            Assert.Equal(2, Board.Current_Have_Tp);
            // The percentage is the 2 TP as a share of the next board's need, times 100, with one
            // decimal. The gauge width is the same share without the 100.
            Assert.Equal(string.Format("{0:F1}%", 200f / Board.Next_Board_Need_Tp), run.Screen("Hud/TpPercent"));
            Assert.Contains(string.Format("size={0:0.###}", 2f / Board.Next_Board_Need_Tp), run.Screen("Hud/TpGauge"));
            run.Do("tap cpu_101/Module/Module_Image");
            // The second level-up costs 40 more, for 60 in all.
            Assert.Equal(gold - 60, Board.Current_Have_Gold);
            // level 3 costs 60, more than the 40 left
            Assert.False(cpu.icon_levelup_.activeSelf);
            // A tap without enough gold changes nothing: no gold is spent, and level and TP stay
            // as they were.
            run.Do("tap cpu_101/Module/Module_Image");
            Assert.Equal(gold - 60, Board.Current_Have_Gold);
            Assert.Equal("+3", run.Screen("cpu_101/Module/Level/Text"));
            Assert.Equal(4, Board.Current_Have_Tp);
        }
    }

    [Fact]
    public void Change_AtMaxLevelFromTheInfoPopup_NextModelAtLevelOne_PricePaid_TpReward_IconsBackAfterAnimation()
    {
        using (GameRun run = new GameRun(seed: 7, breakdowns: false).OnBoard())
        {
            Module cpu = Mod(101);
            // Alternates level-ups up to 10 with waits and battery taps until the cpu is at 10 and
            // has 2,000 gold. It gives up after 200 rounds.
            for (int i = 0; i < 200 && !(cpu.Save_module_Data.current_level_ == 10 && Board.Current_Have_Gold >= 2000); i++)
            {
                if (cpu.Save_module_Data.current_level_ < 10)
                    run.Do("tap cpu_101/Module/Module_Image");
                run.Do("wait 3", "tap BatteryTouch");
            }
            Assert.True(cpu.icon_upgrade_.activeSelf);
            // Holding the module for a second opens its info popup, which at max level offers the
            // change.
            run.Do("hold cpu_101/Module/Module_Image 1");
            Assert.Equal("Lv. 10/100", run.Screen("Module_Info_Popup/Level"));
            Assert.Equal(L("module_change"), run.Screen("Module_Info_Popup/UpgradeText"));
            Assert.Contains("2,000", run.Screen("Module_Info_Popup/NeedGold"));
            long gold = Board.Current_Have_Gold;
            int tp = Board.Current_Have_Tp;
            run.Do("tap Module_Info_Popup/Change");
            // The change moves the cpu to module key 201 at level 1, in the same object.
            Assert.Equal(201, cpu.Save_module_Data.module_key_);
            Assert.Equal(1, cpu.Save_module_Data.current_level_);
            Assert.Same(cpu, Mod(201));
            Assert.Equal(gold - 2000, Board.Current_Have_Gold);
            // The change pays 2,000 gold and rewards 20 TP.
            Assert.Equal(tp + 20, Board.Current_Have_Tp);
            // The level label stays hidden while the change animation plays.
            Assert.Null(run.Screen("cpu_101/Module/Level/Text"));
            run.Do("wait 4");
            Assert.Null(run.Screen("Module_Info_Popup/Level"));
            // After the animation the popup is gone, and the label reads +11 although the new
            // model is at level 1.
            Assert.Equal("+11", run.Screen("cpu_101/Module/Level/Text"));
            Assert.NotNull(run.Screen("cpu_101/Module/Gauge"));
            Assert.False(cpu.IsState(ModuleStateValue.Upgrade));
            // The level-up icon follows whether a level-up is possible.
            Assert.Equal(cpu.IsModuleActiveLevelUp(), cpu.icon_levelup_.activeSelf);
        }
    }

    [Fact]
    public void Buy_EmptySlotWhenAffordable_ModuleAppearsPricePaidTpReward_ThenEarns()
    {
        using (GameRun run = new GameRun(seed: 7, breakdowns: false).OnBoard())
        {
            Module camera = Mod(103);
            Assert.Null(run.Screen("camera_103/Module/Level/Text"));
            // Waits up to 200 seconds for income to make the camera affordable.
            Assert.True(run.Until(() => camera.icon_buy_.activeSelf, 1, 200));
            long gold = Board.Current_Have_Gold;
            run.Do("tap camera_103/Module/Module_Image");
            Assert.Equal(1, camera.Save_module_Data.active_module_slot_);
            // Buying costs 375, rewards 10 TP, and shows level +1 with a white image.
            Assert.Equal(gold - 375, Board.Current_Have_Gold);
            Assert.Equal(10, Board.Current_Have_Tp);
            Assert.Equal("+1", run.Screen("camera_103/Module/Level/Text"));
            Assert.Equal(Color.white, camera.img_.color);
            run.Do("wait 3");
            // The next signal already fills one step of the new module's gauge.
            Assert.Equal(1, camera.Save_module_Data.current_supply_gauge_);
            Assert.Equal("value=0.333", run.Screen("camera_103/Module/Gauge"));
        }
    }

    [Fact]
    public void InfoPopup_HoldOpensWithLevelIncomeCost_UpgradeActsAndRefreshes_EmptySlotOffersBuy_Close()
    {
        using (GameRun run = new GameRun(seed: 7, breakdowns: false).OnBoard())
        {
            run.Do("hold cpu_101/Module/Module_Image 1", "wait 1");
            Assert.Equal("Lv. 1/100", run.Screen("Module_Info_Popup/Level"));
            // Level 1 income is 10, and the next level costs 20.
            Assert.Contains("10", run.Screen("Module_Info_Popup/CurrentReward"));
            Assert.Contains("20", run.Screen("Module_Info_Popup/NeedGold"));
            Assert.Equal(L("module_upgrade"), run.Screen("Module_Info_Popup/UpgradeText"));
            long gold = Board.Current_Have_Gold;
            // Upgrading from the popup costs the same 20 and refreshes it to level 2 with a cost
            // of 40.
            run.Do("tap Module_Info_Popup/Upgrade");
            Assert.Equal(gold - 20, Board.Current_Have_Gold);
            Assert.Equal("Lv. 2/100", run.Screen("Module_Info_Popup/Level"));
            Assert.Contains("40", run.Screen("Module_Info_Popup/NeedGold"));
            Assert.Equal("+2", run.Screen("cpu_101/Module/Level/Text"));
            run.Do("tap Module_Info_Popup/Close", "wait 1");
            Assert.Null(run.Screen("Module_Info_Popup/Level"));
            run.Do("hold camera_103/Module/Module_Image 1");
            Assert.Equal(L("module_buy"), run.Screen("Module_Info_Popup/UpgradeText"));
            // The price in red shows the camera cannot be bought yet. Only the Buy button is
            // present, not Upgrade.
            Assert.Contains("<color=red>375</color>", run.Screen("Module_Info_Popup/NeedGold"));
            Assert.NotNull(GameObject.Find("Module_Info_Popup/Buy"));
            Assert.Null(GameObject.Find("Module_Info_Popup/Upgrade"));
            // Tapping Buy while short of gold buys nothing, and the popup closes.
            run.Do("tap Module_Info_Popup/Buy", "wait 1");
            Assert.Equal(0, Mod(103).Save_module_Data.active_module_slot_);
            Assert.Null(run.Screen("Module_Info_Popup/Level"));
        }
    }

    [Fact]
    public void IncomeOverlay_ShowsGoldPerSignalAboveEachBoughtModule_CloseRemovesThem()
    {
        using (GameRun run = new GameRun(seed: 7, breakdowns: false).OnBoard())
        {
            run.Do("tap ModulesInfoButton");
            string screen = run.Do("show");
            Assert.Contains("ModulesInfoView/Object_Simple_Module_Info(Clone)/Income: 3", screen);    // cpu 10 gold / 3 steps
            Assert.Contains("ModulesInfoView/Object_Simple_Module_Info(Clone)/Income: 4", screen);    // ram 12 / 3
            // Only the two bought modules get an income entry.
            Assert.Equal(2, screen.Split("Income:").Length - 1);
            // Each entry is placed 30 units above its module's slot.
            Assert.Equal(Mod(101).transform.parent.localPosition.y + 30f, GameObject.Find("Object_Simple_Module_Info(Clone)").transform.localPosition.y);
            // Closing removes every entry.
            run.Do("tap CloseModulesInfo", "wait 0.5");
            Assert.DoesNotContain("Income:", run.Do("show"));
        }
    }
}
