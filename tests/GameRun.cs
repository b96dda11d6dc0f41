using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;

/// <summary>
/// One game on the console player, built by the game's own scene set-up, with a data folder of its
/// own. The process keeps one engine world, so each run first clears the game's statics.
/// </summary>
public sealed class GameRun : IDisposable
{
    public readonly string DataDir;
    public readonly Player Player = new Player();
    readonly bool owns_data_;

    /// <summary>With `breakdowns` false, no fault comes in the time a test plays.</summary>
    public GameRun(string data_dir = null, bool offline = false, int seed = 1, TimeSpan? clock = null, bool breakdowns = true)
    {
        owns_data_ = data_dir == null;
        DataDir = data_dir ?? NewDataDir();
        Device.DataDir = DataDir;
        Device.Fast = true;
        Device.Offline = offline;
        Device.Seed = seed;
        Device.Out = TextWriter.Null;
        Time_Manager.Offset = clock ?? TimeSpan.Zero;
        ClearStatic(typeof(Singleton<CommonValue>), "instance");
        ClearStatic(typeof(InAppPurchaser), "storeController");
        ClearStatic(typeof(InAppPurchaser), "extensionProvider");
        typeof(InAppPurchaser).GetProperty("IsReady").SetValue(null, false);
        Player.Load(SceneSetup.Build);
        if (!breakdowns)
            Singleton<CommonValue>.Instance.failure_event_check_time_ = 1e6f;
    }

    /// <summary>A data folder of its own, for tests that restart the game on it (they delete it).</summary>
    public static string NewDataDir()
    {
        return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    }

    public static MainBoard Board { get { return MonoSingleton<Board_Manager>.Instance.main_board_; } }
    public static Game_Data Data { get { return MonoSingleton<Game_Data_Manager>.Instance.current_game_data_; } }
    public static Event_Manager Events { get { return MonoSingleton<Event_Manager>.Instance; } }
    public static string L(string key) { return MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue(key); }

    static void ClearStatic(Type type, string name)
    {
        type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
    }

    /// <summary>Runs the commands and returns all they printed.</summary>
    public string Do(params string[] commands)
    {
        return string.Concat(commands.Select(c => Player.Command(c)));
    }

    /// <summary>The first line of `show` whose path ends with the given suffix, without the path.</summary>
    public string Screen(string path_suffix)
    {
        string line = Do("show").Split('\n').Select(l => l.TrimEnd('\r'))
            .FirstOrDefault(l => l.Contains(path_suffix + ": "));
        return line == null ? null : line.Substring(line.IndexOf(path_suffix + ": ") + path_suffix.Length + 2);
    }

    /// <summary>
    /// Plays on in steps of `step` seconds (at most `max` steps) until the condition holds, giving the
    /// server stand-in's background thread a moment each step; says whether it came to hold.
    /// </summary>
    public bool Until(Func<bool> condition, double step = 1, int max = 100)
    {
        for (int i = 0; i < max && !condition(); i++)
        {
            Do("wait " + step.ToString(System.Globalization.CultureInfo.InvariantCulture));
            System.Threading.Thread.Sleep(20);
        }
        return condition();
    }

    /// <summary>The tagged lines printed since the game started.</summary>
    public static string[] Lines()
    {
        lock (Device.Lines)
            return Device.Lines.ToArray();
    }

    /// <summary>Whether a tagged line containing the text has been printed.</summary>
    public static bool Printed(string text)
    {
        return Lines().Any(l => l.Contains(text));
    }

    /// <summary>Plays the intro and pages through the prolog (if shown), up to the sign-in.</summary>
    public GameRun ThroughIntro()
    {
        Do("wait 5");
        for (int i = 0; i < 10 && !Do("tap NextButton").StartsWith("refused"); i++) { }
        return this;
    }

    /// <summary>Starts from the intro and plays into the board, as a person would on a first run.</summary>
    public GameRun ToBoard()
    {
        ThroughIntro().Do("wait 12");
        return this;
    }

    /// <summary>Into the board with the first run's gem gift closed.</summary>
    public GameRun OnBoard()
    {
        ToBoard().Do("tap NormalPopup/Ok");
        return this;
    }

    public void Dispose()
    {
        Do("quit");
        if (owns_data_)
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
