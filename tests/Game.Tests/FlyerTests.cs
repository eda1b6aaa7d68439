using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The flyers, run from the start through the host program.
public class FlyerTests
{
    // Level 20 is the box board with butterflies: every falling item comes as one while fewer than 3 are on the board.
    static int Boxes(string o) => Regex.Matches(o.Substring(o.LastIndexOf("[board")), @" #").Count;

    // A swap on the last board printed that lines up three of a colour with a butterfly (Nf, or the kind given) among them, as a drag.
    static string ButterflyMove(string o, string kind = "f")
    {
        var b = o.Substring(o.LastIndexOf("[board"));
        var xs = Regex.Match(b, @"x:([ \d]+)").Groups[1].Value.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        var rows = Regex.Matches(b, @"^ *(\d+):(.*)$", RegexOptions.Multiline).Select(m => (y: m.Groups[1].Value,
            c: m.Groups[2].Value.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Select(t => Regex.Match(t, @"^[gGiI]?(\d)(" + kind + "?)$")).ToArray())).ToList();
        string Cell(int r, int c) => r < 0 || r >= rows.Count || c < 0 || c >= xs.Length || !rows[r].c[c].Success ? null : rows[r].c[c].Groups[1].Value + rows[r].c[c].Groups[2].Value;
        for (int r = 0; r < rows.Count; r++)
            for (int c = 0; c < xs.Length; c++)
                foreach (var (dr, dc) in new[] { (0, 1), (1, 0) })
                {
                    string Swapped(int i, int j) => (i, j) == (r, c) ? Cell(r + dr, c + dc) : (i, j) == (r + dr, c + dc) ? Cell(r, c) : Cell(i, j);
                    if (Swapped(r, c) == null || Swapped(r + dr, c + dc) == null) continue;
                    foreach (var (i, j) in new[] { (r, c), (r + dr, c + dc) })
                        foreach (var (di, dj) in new[] { (0, 1), (1, 0) })
                            for (int s = -2; s <= 0; s++)
                            {
                                var line = Enumerable.Range(s, 3).Select(k => Swapped(i + di * k, j + dj * k)).ToList();
                                if (line.All(x => x != null && x[0] == Swapped(i, j)[0]) && line.Any(x => x.EndsWith(kind)))
                                    return $"drag {xs[c]} {rows[r].y} {xs[c + dc]} {rows[r + dr].y}\nwait 300\n";
                            }
                }
        return null;
    }

    [Fact]
    public void AMatchedButterflyFliesLightningsThatBreakTheBoxes()
    {
        var level = LevelFlowTests.Jump(20) + "click btn_next\nwait 60\n";
        var o = HostRun.Run(level + "screen\n");
        Assert.Equal(4, Boxes(o));
        level += LevelFlowTests.Move(o);
        o = HostRun.Run(level + "screen\n");
        var move = ButterflyMove(o);
        Assert.NotNull(move);
        int boxes = Boxes(o);
        o = HostRun.Run(level + move + "screen\n");
        Assert.Contains("Playing moves 23 ", o);
        Assert.Equal(boxes - 2, Boxes(o));
    }

    // Level 33 has a worm (T) on a track along the bottom row and every falling item a battery (e) while
    // fewer than 3 are on the board: a matched battery flies to the worm, which then moves one square on.
    [Fact]
    public void AMatchedBatteryFliesToTheWormThatMovesAlongItsTrack()
    {
        var level = LevelFlowTests.Jump(33);
        var o = HostRun.Run(level + "screen\n");
        Assert.Matches(@"(?m)^ *\d+: +\dT ", o);
        level += LevelFlowTests.Move(o);
        o = HostRun.Run(level + "screen\n");
        var move = ButterflyMove(o, "e");
        Assert.NotNull(move);
        o = HostRun.Run(level + move + "wait 300\nscreen\n");
        Assert.Matches(@"(?m)^ *\d+: +\S+ +\dT ", o.Substring(o.LastIndexOf("[board")));
    }
}
