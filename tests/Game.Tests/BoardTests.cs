using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The level board, played from the start through the host program (town → pre-level
// screen → start for level 1; the home screen's level jump for levels 4, 6, 12 and 14, the boards of
// levels 1-3 and a stuck one without the first levels' guides). Their opening colours are fixed in
// the level files; the moves are picked on the board the host prints.
public class BoardTests
{
    const string ToTown = "wait 300\nclick btn_en\nwait 300\nclick btn_enter\nwait 600\nclick btn_next\nwait 60\n";

    static string Level(int n)
    {
        return ToTown + (n == 1 ? "click btn_cottage\nwait 60\n" : "click btn_random\nwait 30\ntype input_level " + n + "\n")
            + "click btn_start\nwait 400\nscreen\n";
    }

    // A board as printed by `screen`: its header line, the screen x of each column, y of each row, the cells.
    internal class Board
    {
        public string Head;
        public int[] X, Y;
        public string[][] Cell;

        public static Board Last(string o, int back = 0)
        {
            var all = All(o);
            Assert.True(all.Count > back, "no board in:\n" + o + HostRun.LastErrors);
            return all[all.Count - 1 - back];
        }

        public static List<Board> All(string o)
        {
            var lines = o.Split('\n');
            return Enumerable.Range(0, lines.Length).Where(i => lines[i].StartsWith("[board")).Select(h => Read(lines, h)).ToList();
        }

        static Board Read(string[] lines, int h)
        {
            var b = new Board { Head = lines[h], X = lines[h + 1].Split(':')[1].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray() };
            var rows = lines.Skip(h + 2).TakeWhile(l => Regex.IsMatch(l, @"^ *\d+:")).ToList();
            b.Y = rows.Select(l => int.Parse(l.Split(':')[0])).ToArray();
            b.Cell = rows.Select(l => Enumerable.Range(0, b.X.Length).Select(c => l.Substring(5 + 5 * c, 5).Trim()).ToArray()).ToArray();
            return b;
        }

        public string this[int r, int c] { get { return Cell[r][c]; } }
        public int Colour(int r, int c) { var m = Regex.Match(Cell[r][c], @"\d(?!c)"); return m.Success ? m.Value[0] - '0' : -1; }
        bool Movable(int r, int c) { return Regex.IsMatch(Cell[r][c], @"^[gG]?\d"); }
        public int Count(string s) { return Cell.Sum(row => row.Count(x => x.Contains(s))); }

        // The lines of three or more of one colour, with colours as given.
        public static List<List<(int, int)>> Lines(int[,] g)
        {
            var found = new List<List<(int, int)>>();
            for (int d = 0; d < 2; d++)
                for (int a = 0; a < g.GetLength(d == 0 ? 0 : 1); a++)
                {
                    var run = new List<(int, int)>();
                    for (int k = 0; k <= g.GetLength(d == 0 ? 1 : 0); k++)
                    {
                        var at = d == 0 ? (a, k) : (k, a);
                        int v = k < g.GetLength(d == 0 ? 1 : 0) ? g[at.Item1, at.Item2] : -1;
                        if (run.Count > 0 && (v < 0 || v != g[run[0].Item1, run[0].Item2])) { if (run.Count >= 3) found.Add(run); run = new List<(int, int)>(); }
                        if (v >= 0) run.Add(at);
                    }
                }
            return found;
        }

        int[,] Colours() { var g = new int[Y.Length, X.Length]; for (int r = 0; r < Y.Length; r++) for (int c = 0; c < X.Length; c++) g[r, c] = Colour(r, c); return g; }
        public List<List<(int, int)>> Lines() { return Lines(Colours()); }

        // Each swap of two movable neighbours as a drag command, with the lines it makes and the colours after it.
        public IEnumerable<(string drag, List<List<(int r, int c)>> lines, int[,] after)> Swaps()
        {
            for (int r = 0; r < Y.Length; r++)
                for (int c = 0; c < X.Length; c++)
                    foreach (var (r2, c2) in new[] { (r, c + 1), (r + 1, c) })
                    {
                        if (r2 >= Y.Length || c2 >= X.Length || !Movable(r, c) || !Movable(r2, c2)) continue;
                        var g = Colours();
                        (g[r, c], g[r2, c2]) = (g[r2, c2], g[r, c]);
                        yield return ("drag " + X[c] + " " + Y[r] + " " + X[c2] + " " + Y[r2] + "\nwait 400\nscreen\n", Lines(g), g);
                    }
        }

        public string Tap(int r, int c) { return "tap " + X[c] + " " + Y[r] + "\n"; }

        // A tap on the first cell, row by row, whose text holds s.
        public string TapFirst(string s)
        {
            int r = Enumerable.Range(0, Y.Length).First(i => Cell[i].Any(x => x.Contains(s)));
            return Tap(r, Array.FindIndex(Cell[r], x => x.Contains(s)));
        }
    }

    static string Run(string script) { return HostRun.Run(script); }

    [Fact]
    public void LevelOneFromTheTownBuildsItsFileWithoutAReadyMatch()
    {
        var b = Board.Last(Run(Level(1)));
        Assert.Matches(@"^\[board 8x8\] \w+ moves 20 coins 0 targets BLOCKS 3", b.Head);
        Assert.Equal(8, b.Cell.Length);
        Assert.Equal("4 0 g3 g0 g0 1 1 3", string.Join(" ", b.Cell[4]));
        Assert.Empty(b.Lines());
        Assert.True(b.X[1] > b.X[0] && b.Y[1] < b.Y[0]);
    }

    [Fact]
    public void ASwapThatMatchesClearsAndCostsAMoveOneThatDoesNotSwapsBack()
    {
        var start = Board.Last(Run(Level(4)));
        var none = start.Swaps().First(s => s.lines.Count == 0).drag;
        var three = start.Swaps().First(s => s.lines.Count == 1 && s.lines[0].Count == 3 && !s.lines[0].Any(p => start[p.r, p.c].StartsWith("g")));
        var o = Run(Level(4) + none + three.drag);
        Board back = Board.Last(o, 1), after = Board.Last(o);
        Assert.Equal(start.Head, back.Head);
        Assert.Equal(start.Cell.SelectMany(x => x), back.Cell.SelectMany(x => x));
        Assert.StartsWith("[board 8x8] Playing moves 19", after.Head);
        Assert.Equal(0, after.Count("."));
        Assert.Empty(after.Lines());
        Assert.NotEqual(start.Cell.SelectMany(x => x), after.Cell.SelectMany(x => x));
    }

    [Fact]
    public void FourInALineMakesACrossThatATapFiresThroughItsRowAndColumn()
    {
        var start = Board.Last(Run(Level(4)));
        var four = start.Swaps().First(s => s.lines.Any(l => l.Count == 4)).drag;
        var made = Board.Last(Run(Level(4) + four));
        Assert.Equal(1, made.Count("+"));
        var o = Run(Level(4) + four + made.TapFirst("+") + "wait 5\n" + made.TapFirst("+") + "wait 400\nscreen\n");
        var fired = Board.Last(o);
        Assert.StartsWith("[board 8x8] Playing moves 18", fired.Head);
        Assert.Equal(0, fired.Count("+"));
        Assert.Equal(0, fired.Count("."));
    }

    // Two rainbows swapped set off the double rainbow, which clears the board (level 4's grass with it). Run in this
    // process, where two neighbours of the top row are made rainbows as the game's own ChangeType makes them.
    [Fact]
    public void TwoRainbowsSwappedSetOffTheDoubleRainbow()
    {
        HostRun.InProcess(run =>
        {
            run(Level(4));
            foreach (int c in new[] { 3, 4 })
            {
                Item item = LevelManager.Instance.GetSquare(c, 0).item;
                item.NextType = ItemsTypes.RAINBOWBOMB;
                item.ChangeType();
            }
            var two = Board.Last(run("wait 30\nscreen\n"));
            Assert.Equal("**", two[0, 3] + two[0, 4]);
            var after = Board.Last(run("drag " + two.X[3] + " " + two.Y[0] + " " + two.X[4] + " " + two.Y[0] + "\nwait 400\nscreen\n"));
            Assert.Equal(0, after.Count("*"));
            Assert.Contains("targets BLOCKS 0", after.Head);
        });
    }

    [Fact]
    public void ObstaclesTakeTheirHitsAndTheTargetsCountDown()
    {
        // A swap whose lines take in a cell at(r, c) (and on level 12 no piece of the collect colour,
        // which flies to the HUD's counter).
        string Hit(Board b, Func<int, int, bool> at, int noColour = -1) => b.Swaps().First(s => s.lines.Any(l => l.Any(p => at(p.r, p.c)))
            && !s.lines.Any(l => s.after[l[0].r, l[0].c] == noColour)).drag;
        var ice = Board.Last(Run(Level(6)));
        Assert.Contains("ICE 7", Board.Last(Run(Level(6) + Hit(ice, (r, c) => ice[r, c].StartsWith("i")))).Head);
        Assert.True(Board.Last(Run(Level(6) + Hit(ice, (r, c) => ice[r, c].StartsWith("I")))).Count("I") < ice.Count("I"));

        var lv3 = Board.Last(Run(Level(12)));
        Assert.Contains("targets COLLECT 12 BLOCKS 4", lv3.Head);
        Assert.True(Board.Last(Run(Level(12) + Hit(lv3, (r, c) => lv3[r, c].StartsWith("w"), 1))).Count("w") < lv3.Count("w"));
        var grass = Board.Last(Run(Level(12) + Hit(lv3, (r, c) => lv3[r, c].StartsWith("G"), 1)));
        Assert.True(grass.Count("G") < lv3.Count("G"));
        Assert.Contains("BLOCKS " + (grass.Count("G") + grass.Count("g")), grass.Head);
        Assert.True(Board.Last(Run(Level(12) + Hit(lv3, (r, c) => new[] { (r, c - 1), (r, c + 1), (r - 1, c), (r + 1, c) }
            .Any(n => n.Item1 >= 0 && n.Item1 < 9 && n.Item2 >= 0 && n.Item2 < 9 && lv3[n.Item1, n.Item2] == "#"), 1))).Count("#") < lv3.Count("#"));
        var collect = Board.Last(Run(Level(12) + lv3.Swaps().First(s => s.lines.Any(l => s.after[l[0].r, l[0].c] == 1)).drag));
        Assert.True(int.Parse(Regex.Match(collect.Head, @"COLLECT (\d+)").Groups[1].Value) < 12);
        Assert.Empty(collect.Lines());
    }

    [Fact]
    public void ReachingTheTargetWinsRunningOutOfMovesOrTimeLoses()
    {
        var start = Board.Last(Run(Level(4)));
        var grass = start.Swaps().First(s => s.lines.Count == 1 && s.lines[0].All(p => start[p.r, p.c].StartsWith("g"))).drag;
        var won = Run(Level(4) + grass + "wait 1800\nscreen\n");
        Assert.Matches(@"^\[board 8x8\] PreWinAnimations moves \d+ coins 150 targets BLOCKS 0", Board.Last(won, 1).Head);
        Assert.StartsWith("[board 8x8] Win moves 0", Board.Last(won).Head);
        Assert.Contains("[UILevelFinish]", won.Substring(won.LastIndexOf("[UIGameBar]")));

        var three = start.Swaps().First(s => s.lines.Count == 1 && !s.lines[0].Any(p => start[p.r, p.c].StartsWith("g"))).drag;
        var lost = Run(Level(4) + "key L\n" + three);
        Assert.StartsWith("[board 8x8] PreFailed moves 0", Board.Last(lost).Head);
        Assert.Contains("[UILevelFailed]", lost);

        var ice = Board.Last(Run(Level(6)));
        var timedOut = Run(Level(6) + ice.Swaps().First(s => s.lines.Count > 0).drag + "wait 5500\nscreen\n");
        Assert.StartsWith("[board 8x8] Playing seconds 8", Board.Last(timedOut, 1).Head);
        Assert.StartsWith("[board 8x8] PreFailed seconds 0", Board.Last(timedOut).Head);
    }

    [Fact]
    public void ABoardWithNoMoveLeftIsShuffledIntoOneWithMoves()
    {
        var o = Run(ToTown + "click btn_random\nwait 30\ntype input_level 14\nclick btn_start\n" + string.Concat(Enumerable.Repeat("wait 20\nscreen\n", 15)));
        var boards = Board.All(o);
        var stuck = boards.First(b => b.Head.Contains("RegenLevel"));
        Assert.False(stuck.Swaps().Any(s => s.lines.Count > 0));
        var after = boards.Last();
        Assert.StartsWith("[board 6x6] Playing moves 20", after.Head);
        Assert.True(after.Swaps().Any(s => s.lines.Count > 0));
        Assert.Empty(after.Lines());
        Assert.Equal(4, after.Count("g"));
    }

    // A returning player's save at level n whose tutorial has come to guide g (at its first step; the
    // tutorial's last guide, BattleTransportGate, is still to come, so the tutorial runs).
    static string Guided(int n, GuideType g) => LevelFlowTests.At(n, p => p["GuideData"] = string.Concat(Enumerable.Range(0, 29)
        .Where(i => i != (int)GuideType.BattleTransportGate).Select(i => (char)(64 + i) + (i == (int)g ? " " : ""))));

    // Level 7 hides two statues under grass, found when the grass over them goes. The target counts
    // down as each is found, and finding them wins. The tutorial's steps guide the first moves: only
    // the arrowed item moves.
    [Fact]
    public void UncoveredStatuesWinLevelSeven()
    {
        const string Again = "wait 300\nclick btn_enter\nwait 600\n";
        var level = Again + "click btn_cottage\nwait 600\nscreen\n";
        string RunLevel7(string script) => HostRun.Run(script, Guided(7, GuideType.BattleStatus));
        var b = Board.Last(RunLevel7(level));
        string Up(int r, int c) => "drag " + b.X[c] + " " + b.Y[r] + " " + b.X[c] + " " + b.Y[r - 1] + "\nwait 400\nscreen\n";
        var o = RunLevel7(level + Up(3, 4) + Up(2, 4) + Up(3, 4) + "wait 300\nscreen\n");   // not arrowed, then the two arrowed
        Assert.Equal(new[] { "Playing HIDDEN 2", "Playing HIDDEN 2", "Playing HIDDEN 1", "PreWinAnimations HIDDEN 0", "Win HIDDEN 0" },
            Board.All(o).Select(x => Regex.Replace(x.Head, @"^\[board 8x8\] | moves \d+ coins \d+ targets", "")));
        Assert.Contains("[UIGuideCenter]", o);
        Assert.Contains("TargetLabel1: 1\n", o);
        Assert.Contains("[UILevelFinish]", o.Substring(o.LastIndexOf("[UIGameBar]")));
    }

    // Level 9 drops ingredients (c), each taken when it comes down to the bottom row. The target counts
    // down as each is taken, and taking them wins. The tutorial's steps guide the first move.
    [Fact]
    public void IngredientsBroughtDownWinLevelNine()
    {
        HostRun.InProcess(run =>
        {
            var b = Board.Last(run("wait 300\nclick btn_enter\nwait 600\nclick btn_cottage\nwait 60\nclick btn_start\nwait 600\nclick btn_next\nwait 60\nscreen\n"));
            b = Board.Last(run("drag " + b.X[6] + " " + b.Y[6] + " " + b.X[5] + " " + b.Y[6] + "\nwait 400\nclick btn_next\nwait 30\nscreen\n"));
            var seen = new List<string>();
            for (int move = 0; move < 30 && b.Head.Contains("Playing"); move++)
            {
                seen.Add(Regex.Match(b.Head, @"INGREDIENT \d").Value);
                // The swap that clears the most squares below an ingredient (or its own), then beside them, then the lowest.
                bool Under((int r, int c) p, int side) => Enumerable.Range(0, p.r + 1).Any(r => Enumerable.Range(p.c - side, 2 * side + 1).Any(c => c >= 0 && c < b.X.Length && b[r, c].EndsWith("c")));
                var swap = b.Swaps().Where(s => s.lines.Count > 0).OrderByDescending(s => s.lines.Sum(l => l.Count(p => Under(p, 0))))
                    .ThenByDescending(s => s.lines.Sum(l => l.Count(p => Under(p, 1)))).ThenByDescending(s => s.lines.Max(l => l.Max(p => p.r))).First();
                b = Board.Last(run(swap.drag + "wait 300\nscreen\n"));
            }
            Assert.Equal(new[] { "INGREDIENT 2", "INGREDIENT 1" }, seen.Distinct());
            Assert.Contains("targets INGREDIENT 0", b.Head);
            Assert.Contains("[UILevelFinish]", run("wait 600\nscreen\n"));
        }, null, Guided(9, GuideType.BattleIngredient));
    }

    [Fact]
    public void TheDebugKeysChangeTheLevelAsUpdateSays()
    {
        var o = Run(Level(4) + "key M\nscreen\nkey B\nwait 30\nscreen\nkey Space\nwait 30\nscreen\nwait 200\nscreen\nkey L\nscreen\nkey W\nwait 60\nscreen\n");
        Assert.StartsWith("[board 8x8] Playing moves 25", Board.Last(o, 5).Head);
        Assert.Equal(1, Board.Last(o, 4).Count("q"));
        Assert.StartsWith("[board 8x8] RegenLevel moves 25", Board.Last(o, 3).Head);
        Assert.NotEqual(Board.Last(o, 3).Cell.SelectMany(x => x), Board.Last(o, 2).Cell.SelectMany(x => x));
        Assert.Equal(1, Board.Last(o, 2).Count("q"));
        Assert.StartsWith("[board 8x8] Playing moves 1 ", Board.Last(o, 1).Head);
        Assert.StartsWith("[board 8x8] PreWinAnimations", Board.Last(o).Head);
    }
}
