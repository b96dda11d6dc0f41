/*
 * Plays the game on its board through GameRun's scripted commands (tap, wait, hold) and checks the
 * printed screen and the shared Data fields after each step. Each test opens a fresh run in a
 * using block and sets Data fields directly to reach a state quickly, such as an empty battery or
 * just enough gold. It then waits for the game to react. Capacity and Signals read the battery's
 * charge and the number of signals on the board.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>The battery, its charge, upgrade and boost, the board change, the level-up.</summary>
public class BatteryBoardTests
{
    /// <summary>
    /// Reads the number between the first '&gt;' and the first "&lt;/": for
    /// "&lt;x&gt;98&lt;/x&gt;/&lt;color=silver&gt;250&lt;/color&gt;" it gives 98, the current
    /// charge, not the capacity after the slash.
    /// </summary>
    static int Capacity(GameRun run)
    {
        string text = run.Screen("CapacityText");
        return int.Parse(text.Substring(text.IndexOf('>') + 1, text.IndexOf("</") - text.IndexOf('>') - 1));
    }

    /// <summary>
    /// Counts the children of the signal holder that are active themselves, that is, the signals
    /// now out on the board.
    /// </summary>
    static int Signals()
    {
        Transform signals = Board.game_eletrics_.transform;
        return Enumerable.Range(0, signals.childCount).Count(i => signals.GetChild(i).gameObject.activeSelf);
    }

    [Fact]
    public void Battery_FallsPerSignal_EmptyShowsNoticeAndSendsWeakSignals_RechargesAndTapsCharge()
    {
        using (GameRun run = new GameRun().OnBoard())
        {
            int before = Capacity(run);
            // Six seconds on the board cost 2 of charge, and the slider still reads above 90.
            run.Do("wait 6");
            Assert.Equal(before - 2, Capacity(run));
            // Substring(6) skips the "value=" prefix that a slider's screen line starts with.
            Assert.True(float.Parse(run.Screen("Battery/CapacitySlider").Substring(6)) > 90f);
            Data.remain_battery_ = 0;
            run.Do("wait 3");
            Assert.Equal("Battery empty! Tap it to charge.", run.Screen("Battery/NoticeText"));
            run.Do("wait 6");
            // While empty, no signal is out after 6 s; 5 s later a single weak one appears.
            Assert.Equal(0, Signals());
            run.Do("wait 5");
            Assert.Equal(1, Signals());
            int empty = Capacity(run);
            // Three taps 0.1 s apart each add 5 to the charge: 3 × 5 = 15.
            run.Do("tap BatteryTouch", "wait 0.1", "tap BatteryTouch", "wait 0.1", "tap BatteryTouch");
            Assert.Equal(empty + 3 * 5, Capacity(run));
            run.Do("wait 40");
            Assert.Equal("", run.Screen("Battery/NoticeText"));
        }
    }

    [Fact]
    public void ChargePopup_SpendsGemsWhenEnough_ElsePlaysAd_EitherWayRefillsAndEndsDischarge()
    {
        using (GameRun run = new GameRun().OnBoard())
        {
            Data.remain_battery_ = 0;
            run.Do("wait 4", "tap charge_button");
            // A fresh game holds 5,000 gems, so the 250-gem charge is offered, and 4,750 remain
            // after paying.
            Assert.Equal("Use 250 gems", run.Screen("NormalPopup/AdText"));
            run.Do("tap NormalPopup/Yes", "wait 5");
            Assert.Equal("4,750", run.Screen("Hud/GemText"));
            Assert.True(Capacity(run) >= 99);
            Assert.Equal("", run.Screen("Battery/NoticeText"));

            // 249 gems is one short of 250, so the popup turns to an ad and the gems stay
            // untouched.
            Data.gem_ = 249;
            Data.remain_battery_ = 0;
            run.Do("wait 4", "tap charge_button");
            Assert.Equal("Watch an ad to fully charge the battery.", run.Screen("NormalPopup/AdText"));
            run.Do("tap NormalPopup/Yes", "wait 5");
            Assert.True(Printed("[ad] rewarded video watched to the end"));
            Assert.Equal(249, Data.gem_);
            Assert.True(Capacity(run) >= 99);
            Assert.Equal("", run.Screen("Battery/NoticeText"));
        }
    }

    [Fact]
    public void BatteryUpgrade_ButtonWhenGoldAllows_PaysAndRaisesCapacity_InfoPopupShowsAndUpgrades()
    {
        using (GameRun run = new GameRun().OnBoard())
        {
            // A new game lacks the gold for the upgrade, so the tap only reports the button as
            // inactive.
            Assert.Contains("inactive", run.Do("tap Battery/Buttons/upgrade_button"));
            Data.gold_ = 300;
            run.Do("wait 0.1", "tap Battery/Buttons/upgrade_button");
            Assert.True(Data.gold_ < 300);
            Assert.EndsWith("/<color=silver>250</color>", run.Screen("CapacityText"));

            run.Do("tap battery_info_button");
            Assert.Equal("Battery", run.Screen("BatteryInfoPopup/Name"));
            Assert.Equal("2", run.Screen("BatteryInfoPopup/Grade"));
            Assert.Equal("250", run.Screen("BatteryInfoPopup/Capacity"));
            Assert.Equal("500", run.Screen("NextInfo/Capacity"));
            Assert.Equal("3,000", run.Screen("NextInfo/NeedGold"));
            // The next grade's 3,000 gold is out of reach after paying for the first upgrade.
            Assert.Contains("inactive", run.Do("tap BatteryInfoPopup/Upgrade"));

            Data.gold_ = 3000;
            // With exactly 3,000 gold the upgrade goes through and closes the popup.
            run.Do("tap BatteryInfoPopup/Close", "tap battery_info_button", "tap BatteryInfoPopup/Upgrade");
            Assert.Null(run.Screen("BatteryInfoPopup/Name"));
            Assert.Equal(21, Data.battery_key_);
            Assert.True(Data.gold_ < 3000);
            Assert.EndsWith("/<color=silver>500</color>", run.Screen("CapacityText"));
        }
    }

    [Fact]
    public void SignalBoost_HoldSpeedsSignalsAndDrainsFaster_ReleaseAfterTenSecondsGivesExp()
    {
        using (GameRun run = new GameRun().OnBoard())
        {
            int capacity = Capacity(run), exp = Data.exp_, ups = 0;
            Board.battery_.boosterbtn_.OnUp.AddListener(() => ups++);
            // The boost ramp and its exp read the wall clock: this hold runs in real time.
            Host.Device.Fast = false;
            run.Do("hold BatteryTouch 10.2");
            Host.Device.Fast = true;
            run.Do("wait 0.1");
            Assert.Equal(1, ups);    // the lifted finger also leaves the button: still one release
            // Ten seconds of boost spend more than 10 of charge, the release gives 2 exp, and the
            // interval reads 3 afterwards.
            Assert.True(capacity - Capacity(run) > 10);
            Assert.Equal(exp + 2, Data.exp_);
            Assert.Equal(3f, Singleton<CommonValue>.Instance.Signal_Interval);
        }
    }

    [Fact]
    public void BoardChange_TpAndGoldReached_PopupChangeCartoonThenNextGenerationBoard()
    {
        using (GameRun run = new GameRun().OnBoard())
        {
            // The board change needs TP and gold that a new game lacks; 95 TP and 20,000 gold are
            // enough once 5 s have passed.
            Assert.Contains("inactive", run.Do("tap BoardUpgradeButton"));
            Data.have_technical_point_ = 95;
            Data.gold_ = 20000;
            run.Do("wait 5", "tap BoardUpgradeButton");
            Assert.StartsWith("Module slots: 4", run.Screen("BoardPopup/Current"));
            Assert.StartsWith("Slots on the new board: 5", run.Screen("BoardPopup/Next"));
            Assert.Equal("Change board", run.Screen("BoardPopup/Ok/Text"));
            long gold = Data.gold_;
            int exp = Data.exp_;
            run.Do("tap BoardPopup/Ok");
            Assert.Equal("Generation 2 board: an antenna slot is open.", run.Screen("UpgradePanel/first/Tip"));
            // The change costs 10,000 gold and 90 TP (95 − 5) and pays 500 exp.
            Assert.Equal(gold - 10000, Data.gold_);
            Assert.Equal(5, Data.have_technical_point_);
            Assert.Equal(exp + 500, Data.exp_);
            // 22 s let the change cartoon finish; then the tip is gone and the generation 2 board
            // is in place, with its battery moved and an antenna module added.
            run.Do("wait 22");
            Assert.Null(run.Screen("UpgradePanel/first/Tip"));
            Assert.Equal(2, Data.board_key_);
            Assert.Equal(new Vector3(-258, -532, 0), Board.battery_.transform.localPosition);
            Assert.NotNull(GameObject.Find("antenna_205"));
            Assert.Equal("1.7%", run.Screen("Hud/TpPercent"));
        }
    }

    [Fact]
    public void LevelUp_ExpPastThreshold_HudTitlePopupWithRewardsHidesItself_GemsAdded()
    {
        using (GameRun run = new GameRun().OnBoard())
        {
            Assert.Equal("Lv.1 Apprentice", run.Screen("Hud/LevelText"));
            // With exp at 9, one module tap is enough to reach level 2, and the gems become 5,000
            // plus the 10-gem reward.
            Data.exp_ = 9;
            run.Do("tap cpu_101/Module/Module_Image");
            Assert.Equal("Lv.2 Apprentice", run.Screen("Hud/LevelText"));
            Assert.Equal("2", run.Screen("LevelUpPopup/Guide/Level"));
            Assert.Equal("10 gems rewarded", run.Screen("ListViewTextItem(Clone)/Title"));
            Assert.Equal("5,010", run.Screen("Hud/GemText"));
            run.Do("wait 4");
            Assert.Null(run.Screen("LevelUpPopup/Guide/Level"));
        }
    }
}
