using System.Linq;
using Xunit;
public class EvProbeTmp
{
    [Fact]
    public void Probe()
    {
        var sb = new System.Text.StringBuilder();
        foreach (int seed in new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 })
        {
            using (GameRun run = new GameRun(seed: seed).ToBoard())
            {
                run.Do("tap NormalPopup/Ok");
                sb.Append("seed " + seed + ":");
                string last = "";
                for (int t = 0; t < 600; t += 5)
                {
                    run.Do("wait 5");
                    MainBoard b = MonoSingleton<Board_Manager>.Instance.main_board_;
                    string st = string.Join(",", b.active_module_data_map_.Where(m => m.Value.IsBreakdown()).Select(m => m.Key + "M"))
                        + (b.battery_.IsBreakdownState() ? " Bat" : "") + (b.IsBreakdown() ? " Board" : "");
                    if (st != last) { sb.Append(" t" + t + "[" + st + "]"); last = st; }
                }
                sb.AppendLine();
            }
        }
        System.IO.File.WriteAllText("/tmp/ev-probe.txt", sb.ToString());
    }
}
