/*
 * Checks the game's data tables and text against each other in one started game. It walks the
 * board chain from key 1 and the battery chain from key 11 through the managers, and each module's
 * prev and next links must point back at each other. Every localisation key found in the scripts,
 * or used as a level title, must resolve in languages 0 to 2 with exactly the placeholders its
 * format call fills.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xunit;

public class DataTests
{
    /// <summary>Every key the scripts pass to GetLocalizedValue as a literal, with the number of
    /// arguments the format call around it fills (0 when it is not a format string).</summary>
    static Dictionary<string, int> SourceKeys([CallerFilePath] string here = null)
    {
        Dictionary<string, int> keys = new Dictionary<string, int>();
        // Only the top folder of src is scanned. That folder is found relative to this source file
        // through the caller path the compiler fills in.
        foreach (string file in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(here), "..", "src"), "*.cs"))
        {
            string text = File.ReadAllText(file);
            // The key's text is the format: "Format( GetLocalizedValue(key)" or "x = GetLocalizedValue(key)"
            // and, within a few lines, "Format( x".
            foreach (Match m in Regex.Matches(text, @"(?:(\w+)\s*=\s*|(Format\s*\(\s*))?[\w<>.]*GetLocalizedValue\s*\(\s*""([^""]+)""\s*\)"))
            {
                // For an assignment, the variable's Format call is searched for in at most 600
                // characters from the match. Otherwise the match itself is the format, and
                // counting starts right after the key's closing parenthesis.
                Match format = m.Groups[1].Success ? new Regex(@"Format\s*\(\s*" + m.Groups[1].Value + @"\b").Match(text, m.Index, System.Math.Min(600, text.Length - m.Index)) : m;
                int args = 0;
                // Counts commas at the format call's own level until its closing parenthesis drops
                // depth below zero; a plain lookup with neither prefix keeps 0. Example:
                // string.Format(GetLocalizedValue("k"), a, f(b, c)) counts two, because the comma
                // inside f( ) is at depth 1.
                for (int i = format.Index + format.Length, depth = 0; (m.Groups[1].Success || m.Groups[2].Success) && format.Success && depth >= 0; i++)
                {
                    char c = text[i];
                    // A quote jumps to the next quote, so commas inside string literals are not
                    // counted.
                    if (c == '"') i = text.IndexOf('"', i + 1);
                    else if (c == '(') depth++;
                    else if (c == ')') depth--;
                    else if (c == ',' && depth == 0) args++;
                }
                // A key used in several places keeps the largest count found.
                keys[m.Groups[3].Value] = System.Math.Max(args, keys.GetValueOrDefault(m.Groups[3].Value));
            }
        }
        return keys;
    }

    [Fact]
    public void EveryTableLooksUpThroughItsManager_AndEveryKeyIsInThreeLanguagesWithItsPlaceholders()
    {
        using (GameRun run = new GameRun())
        {
            run.Do("wait 1");
            Module_Manager modules = MonoSingleton<Module_Manager>.Instance;
            Board_Manager boards = MonoSingleton<Board_Manager>.Instance;
            Module_Info info, other;
            int generations = 0;
            Board_Info board;
            // Follows each board's change key from key 1 until it is 0. The loop stops after at
            // most 9 steps, so a cycle in the data cannot hang the test.
            for (int key = 1; key != 0 && generations < 9; key = board.change_board_key_, generations++)
            {
                Assert.True(boards.GetBoardInfo(key, out board), "board " + key);
                Board_Slot[] slots;
                Assert.True(boards.GetBoardSlots(board.generation_, out slots) && slots.Length > 0, "slots of " + key);
                foreach (Board_Slot slot in slots)
                {
                    Assert.True(modules.GetModuleInfo(slot.module_key_, out info), "slot " + slot.module_slot_name_);
                    Assert.Equal(slot.module_slot_name_, info.module_type_);
                    // A module's prev link, when set, must name a module whose change key points
                    // back to this one.
                    Assert.True(info.prev_md_ == 0 || modules.GetModuleInfo(info.prev_md_, out other) && other.change_module_key_ == info.module_key_, "prev of " + info.module_key_);
                    // Walks the rest of the change chain forward; each next module must name the
                    // current one as its prev.
                    for (; info.change_module_key_ != 0; info = other)
                        Assert.True(modules.GetModuleInfo(info.change_module_key_, out other) && other.prev_md_ == info.module_key_, "next of " + info.module_key_);
                }
            }
            // Exactly five generations are expected before a change key of 0 ends the chain.
            Assert.Equal(5, generations);
            Battery_Info battery;
            int batteries = 0;
            // The battery chain from key 11 is bounded at 99 steps and must have more than one
            // entry.
            for (int key = 11; key != 0 && batteries < 99; key = battery.change_battery_key_, batteries++)
                Assert.True(boards.GetBatteryInfo(key, out battery), "battery " + key);
            Assert.True(batteries > 1);

            LocalizationManager loc = MonoSingleton<LocalizationManager>.Instance;
            Dictionary<string, int> keys = SourceKeys();
            foreach (Level_Data level in MonoSingleton<Game_Data_Manager>.Instance.level_map_.Values)
                keys[level.title_] = 0;
            Assert.True(keys.Count > 100);
            foreach (KeyValuePair<string, int> key in keys)
                for (int language = 0; language < 3; language++)
                {
                    string text = loc.GetLocalizedValue(key.Key, language);
                    Assert.False(text == "Localized text not found" || text == "", key.Key + " in language " + language);
                    // Takes the distinct numbers after each opening brace, so {0} used twice or
                    // {0:N0} both count as hole 0.
                    int[] holes = Regex.Matches(text, @"\{(\d+)").Select(h => int.Parse(h.Groups[1].Value)).Distinct().OrderBy(h => h).ToArray();
                    // The holes must be exactly 0 to count minus 1. With a count of 2, {0} and {1}
                    // pass, while {1} alone or an extra {2} fails; a count of 0 allows none.
                    Assert.True(holes.SequenceEqual(Enumerable.Range(0, key.Value)), key.Key + " in language " + language + ": " + text);
                }
        }
    }
}
