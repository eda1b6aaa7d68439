using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

// The screens around a level, each run from the start through the host program.
public class LevelFlowTests
{
    const string ToTown = "wait 300\nclick btn_en\nwait 300\nclick btn_enter\nwait 600\nclick btn_next\nwait 30\n";
    // A level through the home screen's level jump: from level 4 on the moves are free of the guide's,
    // from level 8 on a win goes back to town (before it, the guide goes on to the next level).
    internal static string Jump(int n) => ToTown + "click btn_random\nwait 30\ntype input_level " + n + "\nclick btn_start\nwait 600\n";
    static readonly string ToLevel = Jump(4);

    // A save the game wrote in town, with the guide done (every guide type saved as passed), as a
    // returning player's; each call gives a copy of it. Such a start goes to town through `Again`.
    const string Again = "wait 300\nclick btn_enter\nwait 600\n";
    static string done;
    static string GuideDone()
    {
        if (done == null)
        {
            done = HostRun.NewSave();
            HostRun.Run(ToTown + "quit\n", done);
            var prefs = JsonSerializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(Path.Combine(done, "playerprefs.json")));
            prefs["GuideData"] = new string(Enumerable.Range(64, 29).Select(i => (char)i).ToArray());
            File.WriteAllText(Path.Combine(done, "playerprefs.json"), JsonSerializer.Serialize(prefs));
        }
        var save = HostRun.NewSave();
        File.Copy(Path.Combine(done, "playerprefs.json"), Path.Combine(save, "playerprefs.json"));
        return save;
    }

    static string After(string output, string panel)
    {
        int i = output.LastIndexOf("[" + panel + "]");
        Assert.True(i >= 0, panel + " not shown in:\n" + output + HostRun.LastErrors);
        return output.Substring(i);
    }

    // A swap that lines up three of a colour on the last board printed, as a drag command.
    internal static string Move(string output)
    {
        string drag = BoardTests.Board.Last(output).Swaps().First(s => s.lines.Count > 0).drag;
        return drag.Substring(0, drag.IndexOf('\n')) + "\nwait 300\n";
    }

    [Fact]
    public void PreLevelShowsTheTargetsThenStartLoadsTheLevelWithItsHud()
    {
        var o = HostRun.Run(ToTown + "click btn_cottage\nwait 60\nscreen\nclick btn_start\nwait 10\nscreen\nwait 600\nscreen\n");
        var pre = After(o.Substring(0, o.IndexOf("[loading]")), "UIStartGame");
        Assert.Contains("lb_level: 1", pre);
        Assert.Contains("lb_start: Play", pre);
        var target = Regex.Match(pre, @"TargetLabel1: (\d+) \1\n").Groups[1].Value;
        var bar = After(o, "UIGameBar");
        Assert.Contains("TargetLabel1: " + target + "\n", bar);
        var moves = Regex.Match(bar, @"\] Playing moves (\d+)").Groups[1].Value;
        Assert.Contains("lb_round: " + moves + "\n", bar);
    }

    // Closed and opened again, the pre-level screen's Start still loads the level.
    [Fact]
    public void ThePreLevelScreenClosedAndOpenedAgainStartsTheLevel()
    {
        var o = HostRun.Run(Again + "click btn_cottage\nwait 60\nclick btn_close\nwait 60\nclick btn_cottage\nwait 60\nclick btn_start\nwait 600\nscreen\n", GuideDone());
        Assert.Contains("] Playing moves 20", After(o, "UIGameBar"));
    }

    [Fact]
    public void ABoughtBoosterPaysGoldAndIsPlacedOnTheBoardAsTheLevelStarts()
    {
        var o = HostRun.Run(ToTown + "click btn_cottage\nwait 60\nclick item1\nwait 30\nscreen\nclick btn_confirm\nwait 30\nscreen\n"
            + "click btn_start\nwait 600\nscreen\nclick btn_back\nwait 600\nscreen\n");
        Assert.Contains("lb_cost: [#004] 100", After(o, "UIBuyItem"));
        Assert.Contains("lb_count: 3", After(o, "UIStartGame"));
        Assert.Matches(@"\d\+", After(o, "UIGameBar"));
        Assert.Contains("lb_gold: 500", After(o, "UIMain"));
    }

    [Fact]
    public void TheHudPausesSwitchesSoundCountsMovesAndBackLeavesFreeBeforeTheFirstMoveAndCostsALifeAfter()
    {
        var free = HostRun.Run(ToLevel + "click btn_pause\nwait 60\nscreen\nclick btn_music\nclick btn_sfx\nclick btn_pause\nwait 60\nscreen\n"
            + "click btn_back\nwait 600\nscreen\nclick btn_option\nwait 30\nscreen\n");
        var boards = Regex.Matches(free, @"\[board 8x8\] (\w+)").Select(m => m.Groups[1].Value);
        Assert.Equal(new[] { "Pause", "Playing" }, boards);                    // pause, and resume
        Assert.Contains("lb_music: OFF\n  lb_sfx: OFF", After(free, "UIOption"));   // switched off in the pause menu
        Assert.Contains("lb_power: 5", After(free, "UIMain"));
        var o = HostRun.Run(ToLevel + "screen\n");
        int moves = int.Parse(Regex.Match(o, @"lb_round: (\d+)").Groups[1].Value);
        o = HostRun.Run(ToLevel + Move(o) + "screen\nclick btn_back\nwait 30\nscreen\nclick btn_quit\nwait 600\nscreen\n");
        Assert.Contains("lb_round: " + (moves - 1) + "\n", After(o, "UIGameBar"));
        Assert.Contains("btn_quit", After(o, "UIIngameQuit"));
        Assert.Contains("lb_power: 4", After(o, "UIMain"));
    }

    [Fact]
    public void WinningSavesTheCoinsAndTheNextLevelAndTheAdDoublesThem()
    {
        var o = HostRun.Run(Jump(12) + "screen\n");
        o = HostRun.Run(Jump(12) + Move(o) + "key W\nwait 1200\nscreen\nclick btn_adDouble\nwait 900\nscreen\nclick btn_cottage\nwait 60\nscreen\n");
        Assert.Contains("lb_coin: 150", After(o, "UILevelFinish"));
        Assert.Matches(@"lb_level: 13\n(.*\n)*  TargetLabel1: \d+", After(o, "UIStartGame"));
        var main = After(o, "UIMain");
        Assert.Contains("lb_gold: 900", main);
        Assert.Contains("lb_level: 13", main);
        Assert.Contains("lb_power: 5", main);
        // With the guide done, level 1 won goes back to town too, and counts in the day's missions.
        var level = Again + "click btn_cottage\nwait 60\nclick btn_start\nwait 600\n";
        o = HostRun.Run(level + "screen\n", GuideDone());
        o = HostRun.Run(level + Move(o) + "key W\nwait 1200\nclick btn_confirm\nwait 900\nscreen\nclick btn_daily\nwait 30\nscreen\n", GuideDone());
        Assert.Contains("lb_level: 2", After(o, "UIMain"));
        Assert.Matches(@"lb_result: 1 \d+", After(o, "UIDailyMission"));
    }

    [Fact]
    public void LosingOffersAContinueForGoldThenGivingUpTwiceOffersAQuickRestart()
    {
        var o = HostRun.Run(ToLevel + "screen\n");
        var lose = ToLevel + "key L\n" + Move(o) + "wait 100\nscreen\n";
        o = HostRun.Run(lose + "click btn_confirm\nwait 200\nscreen\n");
        Assert.Contains("lb_failtext: Out of moves!", After(o, "UILevelFailed"));
        Assert.Contains("lb_cost: [#004] 300", After(o, "UILevelFailed"));
        Assert.Contains("] Playing moves 5", After(o, "UIGameBar"));
        o = HostRun.Run(lose + "click btn_close\nwait 100\nscreen\nclick btn_start\nwait 600\nscreen\n");
        Assert.Contains("lb_start: Retry", After(o, "UIStartGame"));
        // The quick restart comes once the guide has shown the boosters (here: the guide done).
        var level = Again + "click btn_cottage\nwait 60\nclick btn_start\nwait 600\n";
        o = HostRun.Run(level + "screen\n", GuideDone());
        lose = level + "key L\n" + Move(o) + "wait 100\n";
        o = HostRun.Run(lose + "click btn_close\nwait 100\nclick btn_start\nwait 600\nscreen\n", GuideDone());
        var second = lose + "click btn_close\nwait 100\nclick btn_start\nwait 600\nkey L\n" + Move(o) + "wait 100\nclick btn_close\nwait 100\nscreen\n";
        o = HostRun.Run(second + "click btn_confirm\nwait 600\nscreen\nclick btn_back\nwait 600\nscreen\n", GuideDone());
        int price = int.Parse(Regex.Match(After(o, "UIQuickRestart"), @"lb_cost: \[#004\] (\d+)").Groups[1].Value);
        Assert.True(price > 0);
        var main = After(o, "UIMain");
        Assert.Contains("lb_gold: " + (600 - price), main);
        Assert.Contains("lb_power: 3", main);
    }

    // A returning player's save (the guide done) at the given level, with more of its saved strings changed.
    internal static string At(int level, System.Action<Dictionary<string, object>> change = null)
    {
        var save = GuideDone();
        var file = Path.Combine(save, "playerprefs.json");
        var p = JsonSerializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(file));
        p["COTTAGE"] = HostRun.Edit<Data.Cottage>(p["COTTAGE"], c => c.current = level);
        change?.Invoke(p);
        File.WriteAllText(file, JsonSerializer.Serialize(p));
        return save;
    }

    [Fact]
    public void BoostersChosenBeforeTheLevelBecomeItsBombsAndTheMagicToolClearsTheTappedSquare()
    {
        // From level 15 all three slots are open: bought (and so chosen) they become a cross, a package and a rainbow.
        var o = HostRun.Run(Again + "click btn_cottage\nwait 60\nclick item1\nwait 30\nclick btn_confirm\nwait 30\nclick item2\nwait 30\n"
            + "click btn_confirm\nwait 30\nclick item3\nwait 30\nclick btn_confirm\nwait 30\nclick btn_start\nwait 600\nscreen\n", At(20));
        var board = o.Substring(o.LastIndexOf("[board"));
        Assert.Matches(@"\d\+", board);
        Assert.Matches(@"\dp", board);
        Assert.Contains("*", board);
        // The HUD's magic tool, bought there, takes the grass off the square tapped.
        var level = Again + "click btn_cottage\nwait 60\nclick btn_start\nwait 600\nscreen\n";
        o = HostRun.Run(level, At(8));
        int blocks = int.Parse(Regex.Match(o.Substring(o.LastIndexOf("[board")), @"BLOCKS (\d+)").Groups[1].Value);
        o = HostRun.Run(level + "click itemMagic\nwait 30\nclick btn_confirm\nwait 100\n" + BoardTests.Board.Last(o).TapFirst("g") + "wait 300\nscreen\n", At(8));
        Assert.Contains("] Playing moves 20 coins 0 targets BLOCKS " + (blocks - 1) + "\n", o);
    }

    [Fact]
    public void ALostLevelGoesOnWithAContinueTicketTheAdOrGoldAtARisingPrice()
    {
        var level = Again + "click btn_cottage\nwait 60\nclick btn_start\nwait 600\nscreen\n";
        var o = HostRun.Run(level, At(8));
        var lose = level + "key L\n" + Move(o) + "wait 100\nscreen\n";
        // A ticket (item 13) is used first; each continue also puts the next reward booster on the board.
        o = HostRun.Run(lose + "click btn_confirm\nwait 200\nscreen\n", At(8, p => p["BAG"] = HostRun.Edit<Data.Bag>(p["BAG"], b => b.items.Add(new BagItem { itemId = 13, count = 1 }))));
        Assert.Contains("lb_failtext: Use a continue ticket? You have 1.", After(o, "UILevelFailed"));
        Assert.Matches(@"\] Playing moves 5 [^\[]*\d\+", After(o, "UIGameBar"));
        o = HostRun.Run(lose + "click btn_advertise\nwait 300\nscreen\n", At(8));
        Assert.Contains("] Playing moves 5", After(o, "UIGameBar"));
        // Gold: 300, then 600 for the second continue.
        string Rich() => At(8, p => p["PLAYER"] = HostRun.Edit<Data.Player>(p["PLAYER"], x => x.gold = 1000));
        o = HostRun.Run(lose + "click btn_confirm\nwait 200\nscreen\n", Rich());
        lose += "click btn_confirm\nwait 200\nkey L\n" + Move(o) + "wait 100\nscreen\nclick btn_confirm\nwait 200\nscreen\nclick btn_back\nwait 30\nclick btn_quit\nwait 600\nscreen\n";
        o = HostRun.Run(lose, Rich());
        Assert.Contains("lb_cost: [#004] 600", After(o, "UILevelFailed"));
        Assert.Matches(@"\] Playing moves 5 [^\[]*\dp", After(o, "UIGameBar"));
        Assert.Contains("lb_gold: 100", After(o, "UIMain"));
        // The third continue, at the last price, gives the last reward booster (a rainbow).
        o = HostRun.Run(lose.Substring(0, lose.IndexOf("click btn_back")) + "key L\n" + Move(o) + "wait 100\nclick btn_confirm\nwait 200\nscreen\n",
            At(8, p => p["PLAYER"] = HostRun.Edit<Data.Player>(p["PLAYER"], x => x.gold = 2000)));
        Assert.Matches(@"\] Playing moves 5 [^\[]*\*", After(o, "UIGameBar"));
        // On a timed level (2) the continue gives seconds instead.
        var timed = Again + "click btn_cottage\nwait 60\nclick btn_start\nwait 600\nscreen\n";
        o = HostRun.Run(timed, At(2));
        o = HostRun.Run(timed + "key L\n" + Move(o) + "wait 200\nscreen\nclick btn_confirm\nwait 30\nscreen\n", At(2));
        Assert.Contains("] Playing seconds 30 ", After(o, "UIGameBar"));
    }

    // From level 11 the pre-level screen offers the boost ad: watched, it puts a random booster on the board free.
    [Fact]
    public void TheBoostAdChoosesABoosterThatTheLevelStartsWithFree()
    {
        var o = HostRun.Run(Again + "click btn_cottage\nwait 60\nscreen\nclick btn_ad\nwait 300\nscreen\nclick btn_start\nwait 600\nscreen\n", At(12));
        var screens = o.Split("[UIStartGame]");
        Assert.Contains("btn_ad\n", screens[1]);
        Assert.DoesNotContain("btn_ad", screens[2]);
        Assert.Matches(@"\d[+pqr]|\*", o.Substring(o.LastIndexOf("[board")));
        // While every slot is still locked (the item guide not passed), the ad has no booster to give.
        o = HostRun.Run(Again + "click btn_cottage\nwait 60\nclick btn_ad\nwait 300\nclick btn_start\nwait 600\nscreen\n",
            At(11, p => p["GuideData"] = p["GuideData"].ToString().Replace("I", "")));
        Assert.DoesNotContain("Exception", HostRun.LastErrors);
        Assert.Contains("] Playing moves 25 ", o);
    }

    [Fact]
    public void ThePetsSkillIsFreeWhileItHasSkillPointsThenCostsGoldAndGivesItsMoves()
    {
        const string use = "click pet/btn_buy\nwait 30\nclick btn_confirm\nwait 120\n";
        var o = HostRun.Run(ToLevel + "screen\n" + use + use + use + "click pet/btn_buy\nwait 30\nscreen\nclick btn_confirm\nwait 120\nscreen\nclick btn_back\nwait 600\nscreen\n");
        Assert.Contains("lb_desc: 3\n", o.Substring(0, o.IndexOf("[UIBuyPet]")));
        Assert.Contains("lb_cost: [#004] 200", After(o, "UIBuyPet"));
        Assert.Contains("] Playing moves 40", After(o, "UIGameBar"));
        Assert.Contains("lb_gold: 400", After(o, "UIMain"));
    }

    [Fact]
    public void AfterTheSetNumberOfFailsTheNextTryLeavesOneColourOutOfNewItemsForItsRounds()
    {
        // A returning player's save with the fail counter (VersionInfo: version, update version, last
        // start, fails, ...) at one fail left; each run starts from it. Giving up once starts the assist.
        var save = GuideDone();
        var file = Path.Combine(save, "playerprefs.json");
        var prefs = JsonSerializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(file));
        prefs["VersionInfo"] = new Regex("-00-00-00-05-").Replace(prefs["VersionInfo"].ToString(), "-00-00-00-01-", 1);
        string Run(string script) { File.WriteAllText(file, JsonSerializer.Serialize(prefs)); return HostRun.Run(script, save); }
        var level = Again + "click btn_cottage\nwait 60\nclick btn_start\nwait 600\nscreen\n";
        var o = Run(level);
        Assert.DoesNotContain(" except ", o);
        string Retry(string board) => level + "key L\n" + Move(board) + "wait 300\nclick btn_close\nwait 100\nclick btn_start\nwait 600\nscreen\n";
        var script = Retry(o);
        o = Run(script);
        var colour = Regex.Match(o, @"Playing moves 20 .* except (\d)\n").Groups[1].Value;
        Assert.NotEmpty(colour);
        // For 3 rounds no new item has that colour; then the flag goes and with it the left-out colour.
        int Count(string b) => Regex.Matches(b.Substring(b.LastIndexOf("[board")), @"^ *\d+:(.*)$", RegexOptions.Multiline)
            .Sum(m => m.Groups[1].Value.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Count(t => t.FirstOrDefault(char.IsDigit) == colour[0]));
        for (int round = 1; round <= 3; round++)
        {
            int before = Count(o);
            script += Move(o) + "screen\n";
            o = Run(script);
            var board = o.Substring(o.LastIndexOf("[board"));
            Assert.True(Count(o) <= before, board);
            Assert.Equal(round < 3, board.Contains(" except " + colour + "\n"));
        }
        // On a collect level (12: colour 1 to collect) another of its five colours is left out (seed 14 draws colour 1 first).
        string Collect(string s) => HostRun.Run(s, At(12, p => p["VersionInfo"] = prefs["VersionInfo"]), null, null, "14");
        o = Collect(Retry(Collect(level)));
        Assert.Matches(@"^\[board 9x9\] Playing moves 25 .* except [02-4]\n", o.Substring(o.LastIndexOf("[board")));
    }

    // The other boosters: the level menu's lottery prizes (each seed stops the spinner on another), used on
    // the board. The rearrange moves the pieces; the colour clear waits for a tap, then the tapped colour goes;
    // each line clear takes a row, and the rows above it fall into its place.
    [Fact]
    public void LotteryPrizesRearrangeClearTheTappedColourOrClearLines()
    {
        const string draw = "screen\nclick btn_lottery\nwait 30\nclick btn_buy\nwait 600\nscreen\nclick btn_confirm\nwait 300\nscreen\n";
        static char[][] Grid(string o, int last) => BoardTests.Board.Last(o, last - 1).Cell.Select(r => r.Select(t => t[^1]).ToArray()).ToArray();
        static string Prize(string o) => Regex.Match(After(o, "UISkillReady"), @"lb_desc: (.+)").Groups[1].Value;
        var o = HostRun.Run(Jump(4) + draw, null, null, null, "6");
        Assert.Equal("Shuffles the pieces on the board.", Prize(o));
        Assert.NotEqual(string.Concat(Grid(o, 2).SelectMany(r => r)), string.Concat(Grid(o, 1).SelectMany(r => r)));
        Assert.Contains("] Playing moves 20", o.Substring(o.LastIndexOf("[board")));
        o = HostRun.Run(Jump(4) + draw, null, null, null, "3");
        Assert.Equal("Tap a piece: every piece of its colour goes.", Prize(o));
        Assert.Contains("] BlockedGame moves 20", o.Substring(o.LastIndexOf("[board")));
        var before = Grid(o, 1);
        o = HostRun.Run(Jump(4) + draw + "tap 346 1048\nwait 300\nscreen\n", null, null, null, "3");
        char colour = before[2][0];
        int Count(char[][] g) => g.Sum(r => r.Count(c => c == colour));
        Assert.True(Count(Grid(o, 1)) < Count(before) / 2, o);
        Assert.Contains("] Playing moves 20", o.Substring(o.LastIndexOf("[board")));
        foreach (var (seed, prize) in new[] { ("5", "Clears two rows and two columns."), ("13", "Clears a row and a column."), ("7", "Clears a whole column and a whole row.") })
        {
            o = HostRun.Run(Jump(4) + draw, null, null, null, seed);
            Assert.Equal(prize, Prize(o));
            char[][] b = Grid(o, 2), a = Grid(o, 1);
            Assert.Contains(Enumerable.Range(0, b.Length - 1), i => Enumerable.Range(0, b[i].Length).Count(c => a[i + 1][c] == b[i][c]) >= b[i].Length - 2);
        }
    }
}
