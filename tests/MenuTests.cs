/*
 * Drives the main menu of a started game by taps, swipes and back presses, and checks the screen
 * lines, printed tags and saved data that result. Settings and cloud saves are checked across
 * restarts on one data folder, which the test creates and deletes. The cloud test also copies the
 * saved-game files into a second folder and starts the game there as another phone of the same
 * account. It then runs once more offline.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>The main menu, its Status, Setting, Etc and History groups, cloud save and load.</summary>
public class MenuTests
{
    [Fact]
    public void MainMenu_TapOrSwipeOpensAndCloses_BackClosesSubPopupThenPanel()
    {
        using (GameRun run = new GameRun().OnBoard())
        {
            // The panel's Status label is the mark that the menu is open.
            Assert.Null(run.Screen("MenuPanel/Status/Text"));
            run.Do("tap MainMenu", "wait 1");
            Assert.Equal("Status", run.Screen("MenuPanel/Status/Text"));
            run.Do("tap MainMenu", "wait 1");
            Assert.Null(run.Screen("MenuPanel/Status/Text"));
            // A swipe of 50 opens the panel and one of -50 closes it, just like the taps before.
            run.Do("swipe MainMenu 50", "wait 1");
            Assert.Equal("Status", run.Screen("MenuPanel/Status/Text"));
            run.Do("swipe MainMenu -50", "wait 1");
            Assert.Null(run.Screen("MenuPanel/Status/Text"));

            run.Do("swipe MainMenu 50", "tap Status", "tap PhoneInfo", "wait 1");
            Assert.NotNull(run.Screen("BoardInfoPopup/Name"));
            // Back first closes the popup and leaves the panel open; a second back closes the
            // panel.
            run.Do("back", "wait 1");
            Assert.Null(run.Screen("BoardInfoPopup/Name"));
            Assert.Equal("Status", run.Screen("MenuPanel/Status/Text"));
            run.Do("back", "wait 1");
            Assert.Null(run.Screen("MenuPanel/Status/Text"));
        }
    }

    [Fact]
    public void Status_BoardInfoListsModules_DevelopHistoryListsPlayTimeGoldAndTp()
    {
        using (GameRun run = new GameRun().OnBoard())
        {
            run.Do("tap MainMenu", "tap Status", "tap PhoneInfo");
            Assert.Equal("Generation 1 board", run.Screen("BoardInfoPopup/Name"));
            // The first board has four module slots.
            Assert.Equal("Module slots: 4", run.Screen("BoardInfoPopup/Sub"));
            string screen = run.Do("show");
            Assert.Contains("ListViewItem(Clone)/Name: CPU 1 (Gen 1) Lv.1", screen);
            Assert.Contains("ListViewItem(Clone)/Gold: 10", screen);
            // A slot not yet bought shows no level and a grey dash for its gold.
            Assert.Contains("ListViewItem(Clone)/Name: Camera 1 (not bought)", screen);
            Assert.Contains("ListViewItem(Clone)/Gold: <color=grey>$  -</color>", screen);

            run.Do("tap Status", "tap DevelopInfo");
            string gold = run.Screen("Hud/GoldText");
            screen = run.Do("show");
            Assert.Contains("ListViewTextItem(Clone)/Title: Play time", screen);
            // Carriage returns are dropped so the line end can be matched. The Gold title must
            // then be a line of its own, apart from longer titles such as Total gold earned.
            Assert.Contains("ListViewTextItem(Clone)/Title: Gold\n", screen.Replace("\r", ""));
            // The history's gold value is the same text as the HUD's gold.
            Assert.Contains("ListViewTextItem(Clone)/Value: " + gold, screen);
            Assert.Contains("ListViewTextItem(Clone)/Title: Total gold earned", screen);
            Assert.Contains("ListViewTextItem(Clone)/Title: TP", screen);
        }
    }

    [Fact]
    public void Settings_SoundNoticeLanguageQuality_AppliedAndKeptAtNextStart()
    {
        string data = NewDataDir();
        // The quality level is read from a private static field of QualitySettings by reflection.
        FieldInfo quality = typeof(QualitySettings).GetField("level", BindingFlags.Static | BindingFlags.NonPublic);
        using (GameRun run = new GameRun(data).OnBoard())
        {
            run.Do("tap MainMenu", "tap Setting");
            // Turning sound off mutes the background music, and the next ten seconds print no play
            // line.
            Assert.Contains("[audio] mute bgm", run.Do("tap SoundOn"));
            Assert.DoesNotContain("[audio] play", run.Do("wait 10"));
            Assert.Equal("Sound off", run.Screen("SettingMenu/SoundOff/Text"));
            run.Do("tap NoticeOn");
            Assert.Equal("Notices off", run.Screen("SettingMenu/NoticeOff/Text"));
            run.Do("tap Language", "tap Japanese");
            Assert.Equal("Language", run.Screen("NormalPopup/Title"));
            // one choice each: a tap turns the others of the set off, a tap on the one that is on keeps it
            run.Do("tap NormalPopup/Yes");
            // After the confirmed switch to Japanese, English is off.
            Assert.Equal("isOn=False", run.Screen("LanguageMenu/English"));
            // Korean and then Japanese are each confirmed, followed by one more tap on Japanese
            // while it is on. Korean must end off and Japanese stay on.
            run.Do("tap Korean", "tap NormalPopup/Yes", "tap Japanese", "tap NormalPopup/Yes", "tap Japanese");
            Assert.Equal("isOn=False", run.Screen("LanguageMenu/Korean"));
            Assert.Equal("isOn=True", run.Screen("LanguageMenu/Japanese"));
            run.Do("tap Setting", "tap Quality", "tap High");
            // High is quality level 3.
            Assert.Equal(3, quality.GetValue(null));
            Assert.Equal("isOn=False", run.Screen("QualityMenu/Low"));
            // The second tap on Low, which is already on, keeps it on at level 1.
            run.Do("tap Low", "tap Low");
            Assert.Equal(1, quality.GetValue(null));
            Assert.Equal("isOn=False", run.Screen("QualityMenu/High"));
            Assert.Equal("isOn=True", run.Screen("QualityMenu/Low"));
            // With notices off, pausing schedules no notification.
            Assert.DoesNotContain("[notify] schedule", run.Do("pause"));
        }
        using (GameRun run = new GameRun(data))
        {
            // The restart on the same folder must apply every setting from the first run. That
            // means muted music, no module sounds, the Japanese level title, notices off and
            // quality level 1.
            string start = run.Do("wait 15");
            Assert.Contains("[audio] play bgm (loop) (muted)", start);
            Assert.DoesNotContain("[audio] play module", start);
            Assert.Contains("見習い", run.Screen("Hud/LevelText"));
            Assert.False(MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.active_notication_);
            Assert.Equal(1, quality.GetValue(null));
        }
        Directory.Delete(data, true);
    }

    [Fact]
    public void Etc_HelpListsTenTopics_ReviewOpensUrl_LoginButtonSignsOutAndIn()
    {
        using (GameRun run = new GameRun().OnBoard())
        {
            run.Do("tap MainMenu", "tap Etc", "tap Help");
            string screen = run.Do("show");
            // Splitting on the item name path gives one piece more than the number of items.
            Assert.Equal(10, screen.Split("HelpMenu/List/ScrollView/Items/ListViewItem(Clone)/Name: ").Length - 1);
            Assert.Contains("Buy gems in the shop", screen);

            run.Do("tap Etc", "tap Review");
            // Confirming the review prints the address that is opened.
            Assert.Contains("[url] https://review.example/app", run.Do("tap NormalPopup/Yes"));

            Assert.Equal("Log out", run.Screen("EtcMenu/Login/Text"));
            // While signed in, the button reads Log out; each tap switches both the sign-in state
            // and the label.
            Assert.Contains("[play-games] signed out", run.Do("tap Login", "wait 1"));
            Assert.Equal("Log in", run.Screen("EtcMenu/Login/Text"));
            Assert.Contains("[play-games] signed in", run.Do("tap Login", "wait 1"));
            Assert.Equal("Log out", run.Screen("EtcMenu/Login/Text"));
        }
    }

    [Fact]
    public void CloudSaveAndLoad_ThroughPlayGames_OfflineShowFailureNotices()
    {
        // A second data folder for another phone on the same account; it receives the cloud files
        // later.
        string phone = NewDataDir();
        Directory.CreateDirectory(phone);
        using (GameRun run = new GameRun().OnBoard())
        {
            run.Do("tap MainMenu", "tap Etc", "tap Save");
            Assert.Equal("Save", run.Screen("NormalPopup/Title"));
            // Known gem and play time values are set so the save, and later the load, can be
            // checked by them.
            Data.gem_ = 4321;
            Data.play_time_ = 5 * 3600;
            string saved = run.Do("tap NormalPopup/Yes", "wait 1");
            // the snapshots carry the game's play time, which the service compares on a conflict
            Assert.Matches(@"saved game grow_phone_info_data written \(\d+ bytes, played 05:00:0[01]\)", saved);
            // Either snapshot may show 05:00:01, since a second of play can pass before it is
            // written.
            Assert.Matches(@"saved game grow_phone_modules_data written \(\d+ bytes, played 05:00:0[01]\)", saved);
            Assert.Equal("Saved.", run.Screen("NoticeAutoHidePopup/Content"));

            // Gems are changed after the save so the load can be seen bringing 4321 back.
            Data.gem_ = 123;
            run.Do("wait 4", "tap Load");
            // Load reads the info snapshot from the cloud; twelve seconds later the game shows the
            // saved gems.
            Assert.Contains("[play-games] saved game grow_phone_info_data read", run.Do("tap NormalPopup/Yes", "wait 1"));
            run.Do("wait 12");
            Assert.Equal(4321, Data.gem_);
            Assert.Equal("4,321", run.Screen("Hud/GemText"));
            // This run's saved-game files are copied into the second phone's folder.
            foreach (string file in Directory.GetFiles(run.DataDir, "saved_game_*"))
                File.Copy(file, Path.Combine(phone, Path.GetFileName(file)));
        }
        // A new phone of the same account: the network drops between the sign-in and the cloud read.
        using (GameRun run = new GameRun(phone).ThroughIntro())
        {
            // Steps of 0.05 seconds catch the moment right after sign-in, before the cloud read.
            Assert.True(run.Until(() => MonoSingleton<GPGSMgr>.Instance.IsLogin, 0.05));
            // Going offline here makes the cloud read fail, yet the save data must still finish
            // loading.
            Host.Device.Offline = true;
            Assert.True(run.Until(() => MonoSingleton<Game_Data_Manager>.Instance.IsLoadedSaveData, 0.05));
            Host.Device.Offline = false;
            run.Do("wait 12");
            // With the read failed, this phone plays on 5000 gems, not the cloud's 4321.
            Assert.Equal(5000, Data.gem_);
        }
        // the next start reads the cloud again
        using (GameRun run = new GameRun(phone).ToBoard())
        {
            // Back online, the next start on the same folder takes the cloud's 4321.
            Assert.Equal(4321, Data.gem_);
            Assert.Equal("4,321", run.Screen("Hud/GemText"));
        }
        Directory.Delete(phone, true);
        // An offline run refuses both save and load with a notice and leaves no loading panel
        // behind.
        using (GameRun run = new GameRun(offline: true).OnBoard())
        {
            run.Do("tap MainMenu", "tap Etc", "tap Save", "tap NormalPopup/Yes", "wait 1");
            Assert.Equal("Connect to the network to save.", run.Screen("NoticeAutoHidePopup/Content"));
            run.Do("wait 4", "tap Load", "tap NormalPopup/Yes", "wait 1");
            Assert.Equal("Connect to the network to load.", run.Screen("NoticeAutoHidePopup/Content"));
            Assert.Null(run.Screen("LoadingPanel/Text"));
        }
    }

    [Fact]
    public void Achievements_ProgressAndScoresReported_HistoryShowsServiceUi()
    {
        using (GameRun run = new GameRun().OnBoard())
        {
            // One level-up and 70 seconds of play report the enchant achievement at 20% and a gold
            // score.
            string played = run.Do("tap cpu_101/Module/Module_Image", "wait 70");
            Assert.Contains("[play-games] achievement achievement_enchant_module_10 20%", played);
            Assert.Contains("[play-games] score LEADERBOARD_ID_GOLD", played);

            run.Do("tap MainMenu", "tap History");
            // The History buttons open the service's achievement and leaderboard screens, which
            // list what was reported.
            string ui = run.Do("tap Achievement");
            Assert.Contains("[play-games] achievements UI", ui);
            Assert.Contains("achievement_enchant_module_10 20%", ui);
            ui = run.Do("tap Ranking");
            Assert.Contains("[play-games] leaderboards UI", ui);
            Assert.Contains("LEADERBOARD_ID_GOLD", ui);
        }
    }
}
