using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstRunPlaysProlog_ThenBoardWithTutorialAndGemGift_SecondRunSkipsThem()
    {
        string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-start-" + System.Guid.NewGuid().ToString("N"));
        string gold;
        using (GameRun run = new GameRun(data))
        {
            run.Do("wait 5");
            Assert.NotNull(GameObject.Find("Page1"));
            run.Do("tap NextButton");
            Assert.NotNull(GameObject.Find("Page2"));
            run.Do("tap BeforeButton");
            Assert.NotNull(GameObject.Find("Page1"));
            run.Do("tap NextButton", "tap NextButton", "tap NextButton", "tap NextButton", "wait 2");
            Assert.Contains("[play-games] signed in", string.Join("\n", Host.Device.Lines));
            Assert.StartsWith("Tip", run.Screen("LoadingPanel/Text"));
            run.Do("wait 10");
            string screen = run.Do("show");
            Assert.DoesNotContain("LoadingPanel", screen);
            Assert.Equal("5,000", run.Screen("Hud/GemText"));
            Assert.StartsWith("Lv.1", run.Screen("Hud/LevelText"));
            Assert.EndsWith("%", run.Screen("Hud/TpPercent"));
            Assert.Equal("+1", run.Screen("Module/Level/Text"));
            Assert.Contains("/", run.Screen("Battery/CapacityViewer/CapacityText"));
            Assert.Contains("TutorialWindow/", screen);
            Assert.Contains("5,000", run.Screen("NormalPopup/Content"));
            run.Do("tap NormalPopup/Ok", "wait 20", "pause");
            gold = run.Screen("Hud/GoldText");
        }
        using (GameRun run = new GameRun(data))
        {
            run.Do("wait 5");
            Assert.Null(GameObject.Find("Page1"));
            run.Do("wait 10");
            string screen = run.Do("show");
            Assert.DoesNotContain("TutorialWindow/", screen);
            Assert.Equal(gold, run.Screen("Hud/GoldText"));
        }
        System.IO.Directory.Delete(data, true);
    }
}
