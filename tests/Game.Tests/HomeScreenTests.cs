/*
 * Drives the whole game through HostRun with text scripts of waits, clicks, presses, typing, quits
 * and screen dumps, then checks the dumped panels and labels in the printed output. Saved and
 * Veteran prepare a save folder: one run reaches town and quits, then the test edits
 * playerprefs.json, which the next start reads. After and Shown pick out the text after a panel's
 * last dump and a label's last value, and several tests split the output on [UIMain] to compare
 * successive screens. Effects the game only logs, such as opened links, scheduled pushes and
 * analytics events, are checked in HostRun.LastErrors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

// The home screen's shop, lives, options, daily missions, sign-in, newbie tasks, gift,
// mail, town ad, pops, push and log, each run from the start through the host program.
public class HomeScreenTests
{
    /// <summary>
    /// For a new save: choose English, enter, and wait in town.
    /// </summary>
    const string ToTown = "wait 300\nclick btn_en\nwait 300\nclick btn_enter\nwait 600\n";
    /// <summary>
    /// For a save that already has a language: enter and wait in town.
    /// </summary>
    const string Again = "wait 300\nclick btn_enter\nwait 600\n";

    // The save the game wrote when the player quit in town, with some keys changed the way the
    // player's progress changes them; the game reads it at the next start.
    static string Saved(Action<Dictionary<string, object>> change)
    {
        var save = HostRun.NewSave();
        // A first run reaches town and quits so that the game writes its prefs file into the
        // folder.
        HostRun.Run(ToTown + "quit\n", save);
        var file = Path.Combine(save, "playerprefs.json");
        // The values come back as JsonElement objects, so each change replaces a whole entry with
        // a string the game can read.
        var prefs = JsonSerializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(file));
        change(prefs);
        File.WriteAllText(file, JsonSerializer.Serialize(prefs));
        return save;
    }


    /// <summary>
    /// Unix milliseconds, used for timer starts; divided by 86400000 it gives the day numbers the
    /// save keeps.
    /// </summary>
    static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); } }

    // A player who updated from version 0.9 (so: the update mail, the guide skipped), at level 8 (the
    // town ad), with 600 gold, 2 lives, the first daily mission done and the first limited gift running.
    static string Veteran(Action<Dictionary<string, object>> more = null)
    {
        return Saved(p =>
        {
            var v = new VersionProxy();
            // VersionInfo is kept as hex. It is decoded into a VersionProxy, its verison is set to
            // 0.9, and it is written back as hex through the ref argument.
            v.ToStruct(Utility.ToHexBytes(p["VersionInfo"].ToString()));
            v.verison = "0.9";
            string hex = null;
            v.ToDataSteam(ref hex);
            p["VersionInfo"] = hex;
            p["COTTAGE"] = HostRun.Edit<Data.Cottage>(p["COTTAGE"], c => c.current = 8);
            p["DAILYMISSION"] = HostRun.Edit<Data.DailyMission>(p["DAILYMISSION"], d => { d.missions[0].current = d.missions[0].target; d.missions[0].status = 1; });
            // Setting powerTimeStart to now makes the life refill timer start counting from this
            // start.
            p["PLAYER"] = HostRun.Edit<Data.Player>(p["PLAYER"], x => { x.gold = 600; x.power = 2; x.powerTimeStart = Now; });
            p["CURACTIVITY"] = "7";
            p["ACTIVITYTIMESTART"] = Now.ToString();
            // With a start of now, an ACTIVITYTIME of 120 shows as 01:59:xx in the gift test, so
            // the value is in minutes.
            p["ACTIVITYTIME"] = "120";
            // The extra edits run last, so they can override any value above.
            if (more != null) more(p);
        });
    }

    static string Gold(Dictionary<string, object> p, int gold)
    {
        // Returns the edited PLAYER entry; the caller stores it back.
        return HostRun.Edit<Data.Player>(p["PLAYER"], x => x.gold = gold);
    }

    // The text after the last time the panel was shown.
    static string After(string output, string panel)
    {
        int i = output.LastIndexOf("[" + panel + "]");
        // On failure, the full output and the logged errors are shown to help find the cause.
        Assert.True(i >= 0, panel + " not shown in:\n" + output + HostRun.LastErrors);
        return output.Substring(i);
    }

    static string Shown(string output, string label)
    {
        // Labels are dumped indented by two spaces as "name: value"; the last match is the newest
        // value.
        var m = Regex.Matches(output, "  " + label + ": (.*)");
        Assert.True(m.Count > 0, label + " not shown in:\n" + output + HostRun.LastErrors);
        return m[m.Count - 1].Groups[1].Value;
    }

    [Fact]
    public void ShopListsTheGoldPacksAndBillingRefusesAnUnpaidBuy()
    {
        var o = HostRun.Run(ToTown + "click btn_buyGold\nwait 30\nscreen\nclick obj_shop(Clone)/btn_buy\nwait 30\nscreen\n");
        var shop = After(o, "UIShop");
        Assert.Contains("itemdesc: 1,000\n  lb_cost: USD 0.01", shop);
        Assert.Contains("itemdesc: 12,000 3,000", shop);
        // The billing refusal appears on the shop's error label.
        Assert.Equal("PaymentDeclined", Shown(shop, "lb_error"));
        // The refused buy leaves the gold unchanged.
        Assert.Equal("600", Shown(o, "lb_gold"));
    }

    [Fact]
    public void LivesRefillForGoldOrOneForAnAdWhileTheTimerRuns()
    {
        var o = HostRun.Run(Again + "click btn_buyPower\nwait 30\nscreen\nwait 120\nscreen\nclick btn_Ad\nwait 120\nscreen\n"
            + "click btn_buyPower\nwait 30\nscreen\nclick btn_confirm\nwait 60\nscreen\n", Veteran());
        // Splitting on [UIMain] leaves the text before the first dump at index 0.
        var screen = o.Split("[UIMain]");                                       // screen[i]: the i-th screen
        // Reads the mm:ss timer as seconds; for example, 09:58 gives 598.
        Func<int, int> secs = i => { var t = Shown(screen[i], "lb_freeLeft").Split(':'); return int.Parse(t[0]) * 60 + int.Parse(t[1]); };
        // The 120-frame wait between the first and second screens must take at least 2 seconds off
        // the timer.
        Assert.True(secs(2) <= secs(1) - 2, o);
        // The ad adds one life: 2 becomes 3.
        Assert.Equal("3", Shown(screen[3], "lb_power"));
        Assert.DoesNotContain("[UIPowerRecover]", screen[3]);
        Assert.DoesNotContain("btn_Ad", screen[4]);                              // the ad's cooldown
        // The gold refill brings lives to 5 and costs 200: 600 becomes 400.
        Assert.Equal(("5", "400"), (Shown(screen[5], "lb_power"), Shown(screen[5], "lb_gold")));
        Assert.DoesNotContain("Error", HostRun.LastErrors);                      // its particle shown over the icon

        // With only 100 gold the refill cannot be paid, so the shop opens and both lives and gold
        // stay as they were.
        var poor = HostRun.Run(Again + "click btn_buyPower\nwait 30\nclick btn_confirm\nwait 30\nscreen\n", Veteran(p => p["PLAYER"] = Gold(p, 100)));
        Assert.Contains("[UIShop]", poor);
        Assert.Equal("2", Shown(poor, "lb_power"));
        Assert.Equal("100", Shown(poor, "lb_gold"));
    }

    [Fact]
    public void OptionsAreKeptAndNamesWithBadWordsAreRefused()
    {
        var save = HostRun.NewSave();
        var o = HostRun.Run(ToTown + "click btn_option\nwait 30\nclick btn_sfx\nclick btn_autolock\nclick btn_rate\nclick btn_supply\n"
            + "click btn_changename\nwait 30\ntype input_name the idiot king\nclick btn_go\nwait 30\nscreen\nclick btn_confirm\nwait 30\n"
            + "type input_name Friendly\nclick btn_go\nwait 30\nscreen\nquit\n", save);
        // Opening the rate link is logged rather than followed.
        Assert.Contains("OpenURL: market://details?id=com.example.app", HostRun.LastErrors);
        Assert.Equal("your name have sensitive words", Shown(After(o, "UIConfirmBox"), "lb_desc"));
        var option = After(o, "UIOption");
        Assert.Equal("Friendly", Shown(option, "lb_playerName"));
        Assert.DoesNotContain("btn_supply", option);
        Assert.Matches("label: [0-9a-f]{40}", option);                           // the support id

        o = HostRun.Run(Again + "click btn_option\nwait 30\nscreen\nclick btn_changename\nwait 30\nclick btn_cancel\nwait 30\nscreen\nclick btn_bug\nquit\n", save);
        // Cutting at the last [UIMain] keeps the options dump taken before the cancel and the bug
        // button.
        option = After(o.Substring(0, o.LastIndexOf("[UIMain]")), "UIOption");
        // Music stays on, the sfx click turned it off, and the name set in the first run is kept.
        Assert.Equal(("ON", "OFF", "ON", "Friendly"), (Shown(option, "lb_music"), Shown(option, "lb_sfx"), Shown(option, "lb_autolock"), Shown(option, "lb_playerName")));
        Assert.DoesNotContain("[UIChangeName]", After(o, "UIOption"));
        // Once the data is deleted, the next start asks for a language again.
        Assert.Contains("[UILanguage]", HostRun.Run("wait 300\nscreen\n", save));     // the data was deleted
    }

    [Fact]
    public void DailyMissionsPayTheirTiersChangeForGoldAndResetNextDay()
    {
        var o = HostRun.Run(Again + "click btn_daily\nwait 30\nscreen\nclick btn_getReward\nwait 120\nclick m1/btn_change\nwait 30\nscreen\nclick btn_confirm\nwait 30\nscreen\n", Veteran());
        var before = o.Split("[UIMain]")[1];
        // One of the three missions is done.
        Assert.Equal("1 3", Shown(before, "lb_progress"));
        Assert.Contains("btn_getReward", before);
        // Changing a mission costs 50 gold.
        Assert.Contains("lb_ok: [#004] 50", After(o, "UIConfirmBox"));
        Assert.Equal("650", Shown(o, "lb_gold"));                               // +100 for the tier, -50 for the change
        // The second mission name listed differs once the change has been paid.
        Assert.NotEqual(Regex.Matches(before, "lb_name: (.*)")[1].Value, Regex.Matches(After(o, "UIDailyMission"), "lb_name: (.*)")[1].Value);

        o = HostRun.Run(Again + "click btn_daily\nwait 30\nclick btn_Ad\nwait 240\nscreen\n", Veteran());
        // 600 + 2 * 100 = 800.
        Assert.Equal("800", Shown(o, "lb_gold"));                               // the ad doubles the tier's 100

        // With 10 gold the 50-gold change cannot be paid, so the shop opens.
        o = HostRun.Run(Again + "click btn_daily\nwait 30\nclick m1/btn_change\nwait 30\nclick btn_confirm\nwait 30\nscreen\n", Veteran(p => p["PLAYER"] = Gold(p, 10)));
        Assert.Contains("[UIShop]", o);
        Assert.Equal("10", Shown(o, "lb_gold"));

        // A mission day of yesterday resets the missions: none of the three are done and no reward
        // is offered.
        o = HostRun.Run(Again + "click btn_daily\nwait 30\nscreen\n", Veteran(p => p["DAILYMISSIONDAY"] = (Now / 86400000 - 1).ToString()));
        Assert.Equal("0 3", Shown(o, "lb_progress"));
        Assert.DoesNotContain("btn_getReward", After(o, "UIDailyMission"));
    }

    [Fact]
    public void SignInGivesTodaysRewardOnceAndTheNextDayTheNext()
    {
        var save = Veteran();
        // After d0 is claimed, the later clicks on d0 and d1 must not pay again.
        HostRun.Run(Again + "click btn_sign\nwait 30\nclick d0\nwait 30\nclick btn_close\nwait 30\nclick d0\nclick d1\nwait 30\nquit\n", save);
        var o = HostRun.Run(Again + "screen\nquit\n", save);
        // 600 + 100 = 700.
        Assert.Equal("700", Shown(o, "lb_gold"));                               // day 1: 100 gold, once
        var file = Path.Combine(save, "playerprefs.json");
        // Moves SIGNDAY back one day in the saved JSON, so the next start treats the sign-in as a
        // new day.
        File.WriteAllText(file, File.ReadAllText(file).Replace("\"SIGNDAY\":\"" + Now / 86400000 + "\"", "\"SIGNDAY\":\"" + (Now / 86400000 - 1) + "\""));
        HostRun.Run(Again + "click btn_sign\nwait 30\nclick d1\nwait 30\nquit\n", save);
        Assert.Contains("\"SIGHREWARD\":\"1\"", File.ReadAllText(file));         // day 2 taken the next day
    }

    [Fact]
    public void NewbieTasksPayEachDoneTaskButNotTheFinalRewardBeforeAllAreDone()
    {
        var o = HostRun.Run(Again + "click btn_newbieTask\nwait 30\nscreen\nclick obj_task(Clone)/obj_done\nwait 120\nscreen\n", Veteran());
        var tasks = After(o.Substring(0, o.LastIndexOf("[UIMain]")), "UINewbieTask");
        // Level 8 meets the level-5 task, so it shows 8/5 and counts as done.
        Assert.Contains("lb_desc: Reach level 5 (8/5)", tasks);
        Assert.Contains("lb_desc: Win 5 levels (0/5)", tasks);
        // One of seven tasks is done.
        Assert.Equal("1 7", Shown(tasks, "lb_progress"));
        // The final reward is not offered while tasks remain.
        Assert.DoesNotContain("btn_getReward", tasks);
        Assert.Equal("800", Shown(o, "lb_gold"));                               // task 1: 200 gold
    }

    [Fact]
    public void ListsShowOnlyTheirRowsAndTheSignPreviewOnlyWhileADayIsPressed()
    {
        const string Close = "click btn_close\nwait 30\n";
        var o = HostRun.Run(Again + "click btn_sign\nwait 30\npress d3\nwait 30\nscreen\nrelease d3\nwait 30\nscreen\n" + Close
            + "click btn_mail\nwait 30\nscreen\n" + Close + "click btn_buyGold\nwait 30\nscreen\n" + Close + "click btn_newbieTask\nwait 30\nscreen\n", Veteran());
        var screen = o.Split("[UIMain]");
        // While d3 is held, its preview shows a count; once it is released the count is gone.
        Assert.Equal("1", Shown(After(screen[1], "UISignReward"), "lb_count"));   // day 4's reward
        Assert.DoesNotContain("lb_count", After(screen[2], "UISignReward"));
        Assert.Contains("lb_desc: Update reward\n  buttons: btn_get btn_close", After(screen[3], "UIMail"));
        var shop = After(screen[4], "UIShop");                                   // 4 packs, each with its buy button and gold item
        Assert.Equal((4, 8), (Regex.Matches(shop, "itemdesc:").Count, Regex.Matches(shop, "btn_buy").Count));
        Assert.Single(Regex.Matches(After(o, "UINewbieTask"), "obj_done"));      // the one task done
    }

    [Fact]
    public void TheLimitedGiftShowsItsPackAndBillingRefusesAnUnpaidBuy()
    {
        var o = HostRun.Run(Again + "click btn_activity\nwait 30\nclick btn_go\nwait 30\nscreen\n", Veteran());
        var gift = After(o, "UIActivity");
        // The gift shows its coins, its discount and the price currency.
        Assert.Equal(("3000", "40", "USD"), (Shown(gift, "lb_coin"), Shown(gift, "lb_discount"), Shown(gift, "lb_discountpricetitle")));
        // A 120-minute gift started now shows just under two hours left.
        Assert.Matches("lb_timeleft: 01:59:\\d\\d", gift);
        Assert.Contains("btn_activity", After(o, "UIMain"));
        Assert.Equal("600", Shown(o, "lb_gold"));
        // A gift's wait that ended while the game was closed lets the next gift come at level 21.
        o = HostRun.Run(Again + PlayAndWin + "screen\n", Veteran(p =>
        {
            // Level 20, so PlayAndWin wins the level that brings the player to 21.
            p["COTTAGE"] = Level(p, 20);
            p["CURACTIVITY"] = "-97";
            // A start two days back with a 1440-minute span means the previous gift's time ended a
            // day ago.
            p["ACTIVITYTIMESTART"] = (Now - 2 * 86400000L).ToString();
            p["ACTIVITYTIME"] = "1440";
        }));
        // A new gift has started, with about two hours left.
        Assert.Contains("lb_timeleft: 01:59:", After(o, "UIActivity"));
    }

    [Fact]
    public void ReadingTheUpdateMailGivesItsRewardAndRemovesIt()
    {
        var o = HostRun.Run(Again + "click btn_mail\nwait 30\nscreen\nclick obj_mail(Clone)/btn_get\nwait 30\nscreen\nclick btn_ok\nwait 120\nscreen\n", Veteran());
        // The mail list is read from the dump taken before the reward panel appeared.
        Assert.Contains("lb_desc: Update reward", After(o.Substring(0, o.IndexOf("[UISupply]")), "UIMail"));
        Assert.Contains("lb_start: Thanks for updating the game!", After(o, "UISupply"));
        Assert.DoesNotContain("Update reward", After(o, "UIMail"));
        // The mail's reward takes the gold from 600 to 1100.
        Assert.Equal("1100", Shown(o, "lb_gold"));
    }

    [Fact]
    public void TheTownAdShowsItsRewardAddsTheGoldAndComesBackAfterItsCooldown()
    {
        // The long 15000-frame wait lets the ad's cooldown run out before the last screen.
        var o = HostRun.Run(Again + "click btn_advertise\nwait 120\nscreen\nclick btn_go\nwait 120\nscreen\nwait 15000\nscreen\n", Veteran());
        Assert.Equal("100", Shown(After(o, "UIAdvertise"), "lb_count"));
        // 600 + 100 = 700.
        Assert.Equal("700", Shown(o, "lb_gold"));
        var screen = o.Split("[UIMain]");
        Assert.DoesNotContain("btn_advertise", screen[2]);                     // until its cooldown ends
        Assert.Contains("btn_advertise", screen[3]);
        // The completed ad logs its design event.
        Assert.Contains("[GameAnalytics] design:WatchAdComplete:MainReward", HostRun.LastErrors);
    }

    static string Level(Dictionary<string, object> p, int level)
    {
        return HostRun.Edit<Data.Cottage>(p["COTTAGE"], c => c.current = level);
    }

    /// <summary>
    /// Opens the cottage, starts a level, presses W, then confirms the win and waits back in town.
    /// </summary>
    const string PlayAndWin = "click btn_cottage\nwait 60\nclick btn_start\nwait 600\nkey W\nwait 900\nclick btn_confirm\nwait 900\n";

    [Fact]
    public void ReachingLevel32AsksForARatingThatPaysOrCancelResetsTheCounter()
    {
        // Winning from level 31 reaches 32 and brings up the rating prompt. The pause and resume
        // happen while the rate link is open.
        var o = HostRun.Run(Again + PlayAndWin + "screen\nclick btn_go\nwait 10\npause\nwait 5\nresume\nwait 200\nscreen\n", Veteran(p => p["COTTAGE"] = Level(p, 31)));
        var screen = o.Split("[UIMain]");
        Assert.Equal("[#004]1000", Shown(After(screen[1], "UIRate"), "lb_rate"));
        Assert.Contains("OpenURL: market://details?id=com.zendaVo.fruityJourney", HostRun.LastErrors);
        Assert.DoesNotContain("[UIRate]", screen[2]);
        // The rating pays 1000 gold.
        Assert.Equal(int.Parse(Shown(screen[1], "lb_gold")) + 1000, int.Parse(Shown(screen[2], "lb_gold")));

        var save = Veteran(p => p["COTTAGE"] = Level(p, 31));
        // This time the prompt is cancelled instead, and the game quits so the version info is
        // saved.
        o = HostRun.Run(Again + PlayAndWin + "click btn_cancel\nwait 30\nscreen\nquit\n", save);
        Assert.DoesNotContain("[UIRate]", o);
        var v = new VersionProxy();
        v.ToStruct(Utility.ToHexBytes(JsonSerializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(Path.Combine(save, "playerprefs.json")))["VersionInfo"].ToString()));
        // After the cancel, the saved rate counter is 10 and the game is not marked as rated.
        Assert.Equal((10, false), (v.rateCounter, v.isRated));
    }

    [Fact]
    public void TheCaptureFromALevelSharesAndPaysTheShareRewardsInTurn()
    {
        var save = Veteran(p => p["COTTAGE"] = Level(p, 4));
        const string Share = "click btn_capture\nwait 60\nscreen\nclick btn_share\nwait 60\nscreen\n";
        // A wait of 11400 frames separates the first share from the second, and the third follows
        // straight after the second.
        var o = HostRun.Run(Again + "click btn_cottage\nwait 60\nclick btn_start\nwait 600\n" + Share + "wait 11400\n" + Share + Share + "quit\n", save);
        var shares = o.Split("[UICapture]").Skip(1).ToArray();
        Assert.Equal(3, shares.Length);                                        // each shown once: closed by its share
        Assert.All(shares, s => Assert.Equal("[#004]2000", Shown(s, "lb_reward")));
        Assert.Contains("[FB] ShareLink http://share.game.example:8080/game/action/share/share_android.png posted", HostRun.LastErrors);
        Assert.DoesNotContain("Exception", HostRun.LastErrors);
        // The capture is written into the save folder.
        Assert.True(File.Exists(Path.Combine(save, "screencapture.png")));
        // The first share's 2000 and 100, the next's 200 after the cooldown (180s), none within it.
        Assert.Equal("2900", Shown(HostRun.Run(Again + "screen\n", save), "lb_gold"));
    }

    [Fact]
    public void PauseSchedulesTheReminderPushesAndTheLogFileIsWritten()
    {
        var save = HostRun.NewSave();
        var o = HostRun.Run(ToTown + "click btn_gem\nwait 30\nscreen\nclick btn_close\nwait 30\npause\nwait 5\nresume\nwait 5\n", save);
        Assert.Contains("[UIGemPop]", o);
        // 10800 s is three hours, for the lives-refilled reminder.
        Assert.Contains("[JPush] local notification in 10800s: Lives refilled", HostRun.LastErrors);
        // 345600 s is four days.
        Assert.Contains("[JPush] local notification in 345600s", HostRun.LastErrors);
        // The pause is written to the log file in the save folder.
        Assert.Contains("process bgpause -----True", File.ReadAllText(Path.Combine(save, "outLog.txt")));
    }
}
