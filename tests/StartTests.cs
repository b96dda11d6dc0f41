/*
 * Runs two launches on one data directory. The first launch goes through the title, the prolog
 * pages, sign-in and a loading tip, then reaches the board with the tutorial and a 5,000-gem gift
 * popup and quits after 40 seconds. The second launch must skip the prolog and tutorial and show
 * the gold that was saved at quit.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstRunPlaysProlog_ThenBoardWithTutorialAndGemGift_SecondRunSkipsThem()
    {
        // Both runs share this directory, so the second run reads what the first one saved. It is
        // deleted at the end.
        string data = GameRun.NewDataDir();
        long gold;
        using (GameRun run = new GameRun(data))
        {
            run.Do("wait 1");
            Assert.Equal("[image]", run.Screen("GameStateIntro/TitleImage"));
            run.Do("wait 4");
            string prolog = run.Do("show");
            Assert.Contains("Prolog/Page1: [image]", prolog);
            Assert.Contains("Prolog/NextButton: [button]", prolog);
            Assert.Contains("Prolog/BeforeButton: [button]", prolog);
            // Next moves to page 2 and Before goes back to page 1.
            run.Do("tap NextButton");
            Assert.NotNull(GameObject.Find("Page2"));
            run.Do("tap BeforeButton");
            Assert.NotNull(GameObject.Find("Page1"));
            // From page 1, four more Nexts go past the last page and end the prolog.
            run.Do("tap NextButton", "tap NextButton", "tap NextButton", "tap NextButton", "wait 2");
            Assert.True(GameRun.Printed("[play-games] signed in"));
            Assert.StartsWith("Tip", run.Screen("LoadingPanel/Text"));
            run.Do("wait 10");
            string screen = run.Do("show");
            Assert.DoesNotContain("LoadingPanel", screen);
            // A new player starts with the 5,000 gems from the gift.
            Assert.Equal("5,000", run.Screen("Hud/GemText"));
            Assert.StartsWith("Lv.1", run.Screen("Hud/LevelText"));
            Assert.EndsWith("%", run.Screen("Hud/TpPercent"));
            Assert.Equal("+1", run.Screen("Module/Level/Text"));
            Assert.Contains("/", run.Screen("Battery/CapacityViewer/CapacityText"));
            Assert.Contains("TutorialWindow/", screen);
            Assert.Contains("5,000", run.Screen("NormalPopup/Content"));
            Assert.Equal("[button]", run.Screen("Hud/ShopButton"));
            Assert.Equal("[button]", run.Screen("Battery/Buttons/charge_button"));
            // At the start the cpu module can level up but cannot upgrade.
            Assert.Equal("[image]", run.Screen("cpu_101/Module/IconLevelUp"));
            Assert.Null(run.Screen("cpu_101/Module/IconUpgrade"));
            // Closes the gift popup, lets the modules earn for 40 s, then quits. The gold is read
            // after the run has stopped.
            run.Do("tap NormalPopup/Ok", "wait 40", "quit");
            gold = GameRun.Board.Current_Have_Gold;
        }
        using (GameRun run = new GameRun(data))
        {
            run.Do("wait 5");
            // After 5 s the prolog has not appeared.
            Assert.Null(GameObject.Find("Page1"));
            run.Do("wait 10");
            Assert.DoesNotContain("TutorialWindow/", run.Do("show"));
            // the gold at quit, plus what the modules earned while loading (a new game would show less)
            Assert.InRange(long.Parse(run.Screen("Hud/GoldText"), System.Globalization.NumberStyles.AllowThousands), gold, gold + 50);
        }
        System.IO.Directory.Delete(data, true);
    }
}
