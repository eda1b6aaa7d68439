/*
 * Drives the game against a GameServer.Server started in this process, and checks both what the
 * game printed and what the server's Store recorded: the message codes received, and the devices
 * keyed by the id passed as GAME_DEVICE_ID. Each test starts its server through WithServer, which
 * stops it even when an assert fails. Most scripts run as a separate host process through Run.
 * Tests that must read game objects such as TimeManager or the ad object use InProcess instead. A
 * player is carried over several runs by passing the same save folder, and Change edits its
 * playerprefs.json between runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using GameServer;
using UnityEngine;
using Xunit;

// The game's messages answered by the game server stand-in, started here on a free
// loopback port; each run from the start through the host program with GAME_SERVER pointing at it.
public class NetworkTests
{
    /// <summary>
    /// ToTown is a first start that clicks btn_en before entering town; Again enters without it,
    /// for a save that an earlier run already wrote.
    /// </summary>
    const string ToTown = "wait 300\nclick btn_en\nwait 300\nclick btn_enter\nwait 600\n";
    const string Again = "wait 300\nclick btn_enter\nwait 600\n";
    const string Claim = "click obj_mail(Clone)/btn_get\nwait 30\nclick btn_ok\nwait 120\n"; // the mail of the last row (the supply)

    /// <summary>
    /// The server is started with port 0 and its Port is read back in Address; without settings the
    /// default ones are loaded.
    /// </summary>
    static void WithServer(Action<Server> test, Settings settings = null)
    {
        var server = new Server(settings ?? Settings.Load(GameServer.Program.DefaultSettings));
        server.Start(0);
        try { test(server); }
        finally { server.Stop(); }
    }

    static string Address(Server s)
    {
        return "127.0.0.1:" + s.Port + "/game_service/spirit";
    }

    /// <summary>
    /// Device becomes GAME_DEVICE_ID, the key of this player in Store.Devices. With save null,
    /// HostRun gives a new empty folder, so a test that continues a player must pass the same
    /// folder each time.
    /// </summary>
    static string Run(Server s, string script, string device, string save = null)
    {
        return HostRun.Run(script, save, Address(s), device);
    }

    /// <summary>
    /// Counts over the whole test, across every run and device, so later asserts see running
    /// totals, not the numbers from one run.
    /// </summary>
    static int Count(Server s, int code)
    {
        return s.Store.Received.Count(c => c == code);
    }

    /// <summary>
    /// Cuts the output at the last time the panel was printed, so asserts see its latest state; a
    /// missing panel fails with the full output and the host's error text.
    /// </summary>
    static string After(string output, string panel)
    {
        int i = output.LastIndexOf("[" + panel + "]");
        Assert.True(i >= 0, panel + " not shown in:\n" + output + HostRun.LastErrors);
        return output.Substring(i);
    }

    // A save the game wrote, with some of its keys changed as the player's progress changes them.
    static void Change(string save, Action<Dictionary<string, object>> change)
    {
        var file = Path.Combine(save, "playerprefs.json");
        var prefs = JsonSerializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(file));
        change(prefs);
        File.WriteAllText(file, JsonSerializer.Serialize(prefs));
    }


    /// <summary>
    /// Check runs on the output while the game is still loaded in this process, so it can read the
    /// game's static objects; the quit comes only after check returns.
    /// </summary>
    static void InProcess(Server s, string script, Action<string> check, string save = null)
    {
        HostRun.InProcess(run => check(run(script)), Address(s), save);
    }

    [Fact]
    public void FirstStartFindsNoSaveRegistersThenSyncsThePlayer()
    {
        WithServer(s =>
        {
            var o = Run(s, ToTown + "screen\npause\nwait 60\n", "first");
            Assert.Contains("lb_level: 1", After(o, "UIMain"));
            // Only these three codes are kept, so the order is checked without other traffic: user
            // info first, then registration for the unknown device, then the player sync.
            Assert.Equal(new[] { PROTO_CODE.GET_USERINFO, PROTO_CODE.REGIST, PROTO_CODE.SYNC_PLAYER }, s.Store.Received.Where(c => c == PROTO_CODE.GET_USERINFO || c == PROTO_CODE.REGIST || c == PROTO_CODE.SYNC_PLAYER));
            Device d = s.Store.Devices["first"];
            Assert.True(d.Registered);
            Assert.Equal(1, d.Level);
            Assert.Contains("&", d.Save);
        });
    }

    [Fact]
    public void TimeManagerTakesTheServersTime()
    {
        // Runs in process because ServerTime is read from the TimeManager instance; one minute
        // either side of the test's clock allows for the run's delay.
        WithServer(s => InProcess(s, ToTown, o =>
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            Assert.InRange(TimeManager.Instance.ServerTime, now - 60000, now + 60000);
            Assert.Equal(1, Count(s, PROTO_CODE.SYNC_TIME));
        }));
    }

    [Fact]
    public void TownWithoutASupplyMailAsksForOneAndListsItOncePerDevice()
    {
        WithServer(s =>
        {
            var save = HostRun.NewSave();
            // The same device and save are used over four runs. The count is 1 after the second
            // start, so the two starts asked only once; after the claim the total reaches 2 by the
            // last run, with no supplies listed.
            var o = Run(s, ToTown + "click btn_mail\nwait 30\nscreen\n", "supply", save);
            Assert.Contains("lb_desc: Supplies", After(o, "UIMail"));
            Run(s, Again, "supply", save);
            Assert.Equal(1, Count(s, PROTO_CODE.SUPPLY));
            // Claimed, it is not handed out again to the same device.
            Run(s, Again + "click btn_mail\nwait 30\n" + Claim + "quit\n", "supply", save);
            o = Run(s, Again + "click btn_mail\nwait 30\nscreen\n", "supply", save);
            Assert.DoesNotContain("lb_desc: Supplies", After(o, "UIMail"));
            Assert.Equal(2, Count(s, PROTO_CODE.SUPPLY));                      // asked again, answered with none
        });
    }

    [Fact]
    public void ChangeNameSendsTheNameAndABadWordIsRefusedUnsent()
    {
        WithServer(s =>
        {
            // The first name is refused by the game with a confirm box and the second is accepted;
            // a single CHANGE_NAME shows that the refused one never reached the server.
            var o = Run(s, ToTown + "click btn_option\nwait 30\nclick btn_changename\nwait 30\ntype input_name idiot\nclick btn_go\nwait 30\nscreen\n"
                + "click btn_confirm\nwait 10\ntype input_name Alice\nclick btn_go\nwait 60\nscreen\n", "name");
            Assert.Contains("your name have sensitive words", After(o, "UIConfirmBox"));
            Assert.Contains("lb_playerName: Alice", After(o, "UIOption"));
            Assert.Equal(1, Count(s, PROTO_CODE.CHANGE_NAME));
            Assert.Equal("Alice", s.Store.Devices["name"].Name);
        });
    }

    [Fact]
    public void AWonLevelSendsTheScoreAndTheRankListShowsWhatTheServerHolds()
    {
        WithServer(s =>
        {
            // A second device is put into the store before the run, so the rank list has a known
            // entry; the player's own entry is then matched by its number pattern and the score
            // the server stored.
            s.Store.Devices["rival"] = new Device { Name = "Rival", Score = 40, Joined = true };
            var save = HostRun.NewSave();
            var o = Run(s, ToTown + "click btn_rank\nwait 60\nscreen\nclick btn_info\nwait 30\nclick btn_join\nwait 60\nscreen\nclick btn_ok\nwait 10\nclick btn_close\nwait 30\n"
                + "click btn_next\nwait 60\nclick btn_cottage\nwait 60\nclick btn_start\nwait 600\nkey W\nwait 600\n", "rank", save);
            Assert.Contains("lb_name: Rival\n  lb_score: 40", After(o, "UIRank"));
            Assert.DoesNotContain("btn_join", After(o, "UIRankInfo"));
            Device me = s.Store.Devices["rank"];
            Assert.True(me.Joined);
            Assert.Equal(1, Count(s, PROTO_CODE.SEND_RANK_SCORE));
            o = Run(s, Again + "click btn_rank\nwait 60\nscreen\n", "rank", save);
            Assert.Matches(@"lb_name: Player\d+\n  lb_score: " + me.Score + @"\n", After(o, "UIRank"));
            Assert.Contains("lb_name: Rival", After(o, "UIRank"));
        });
    }

    // While the rank runs, each bomb fired in play adds to the level's rank score (a cross 1), sent on the win.
    [Fact]
    public void ABombFiredWhileTheRankRunsCountsForTheRankScore()
    {
        WithServer(s =>
        {
            var level = Again + "click btn_rank\nwait 60\nclick btn_info\nwait 30\nclick btn_join\nwait 60\nclick btn_ok\nwait 10\nclick btn_close\nwait 30\n"
                + "click btn_cottage\nwait 60\nclick item1\nwait 30\nclick btn_confirm\nwait 30\nclick btn_start\nwait 600\nscreen\n";
            // Both runs use seed 7 at level 12, so the board is the same; the cross found in the
            // first run's output is tapped with the magic tool in the second, so it fires before
            // key W forces the win.
            var o = Run(s, level, "bomb", LevelFlowTests.At(12));
            Run(s, level + "click itemMagic\nwait 30\nclick btn_confirm\nwait 100\n" + BoardTests.Board.Last(o).TapFirst("+") + "wait 300\nkey W\nwait 900\n", "bomb2", LevelFlowTests.At(12));
            Assert.Equal(1, s.Store.Devices["bomb2"].Score);
        });
    }

    [Fact]
    public void ActivitiesAndAnnouncementsComeOnLoadAndOnDayPassAndAnAnnouncementNoLongerSentGoes()
    {
        // Settings are kept here so the test can clear the announcements while the server runs;
        // the last run's mail shows that the server uses the changed list.
        var settings = Settings.Load(GameServer.Program.DefaultSettings);
        WithServer(s =>
        {
            var save = HostRun.NewSave();
            var o = Run(s, ToTown + "click btn_mail\nwait 30\nscreen\n" + Claim + "click obj_mail(Clone)/btn_get\nwait 30\nscreen\n", "day", save);
            Assert.Contains("Welcome back! The stand-in server says hello.", After(o.Substring(0, o.IndexOf("[UISupply]")), "UIMail"));
            Assert.Contains("lb_start: News from the team.\n  lb_end: Have fun! - The Team", After(o, "UISupply"));
            Assert.Equal(new[] { 1, 1 }, new[] { Count(s, PROTO_CODE.GET_ACTIVITY), Count(s, PROTO_CODE.GET_ANOUNCE) });
            // The next start is a day later, at level 22, where the shop's online gift may start.
            Change(save, p =>
            {
                // LastQuitDay one day back makes the next start a new day; the counts go from 1 to
                // 3, so that start asks for each one twice.
                p["LastQuitDay"] = (Utility.GetCurrentDay() - 1).ToString();
                p["COTTAGE"] = HostRun.Edit<Data.Cottage>(p["COTTAGE"], c => c.current = 22);
                p["GIFT2LEVEL"] = p["GIFT3LEVEL"] = "-1";
            });
            o = Run(s, Again + "screen\n", "day", save);
            Assert.Equal(new[] { 3, 3 }, new[] { Count(s, PROTO_CODE.GET_ACTIVITY), Count(s, PROTO_CODE.GET_ANOUNCE) });
            Assert.Contains("btn_activity", After(o, "UIMain"));
            Assert.Matches(@"lb_activitytime: \d", After(o, "UIMain"));
            settings.announcements.Clear();
            o = Run(s, Again + "click btn_mail\nwait 30\nscreen\n", "day", save);
            Assert.DoesNotContain("Welcome back!", After(o, "UIMail"));
        }, settings);
    }

    [Fact]
    public void TheServersAdIdStartsTheAdSdkAndTheTownAdStillPays()
    {
        WithServer(s =>
        {
            var save = HostRun.NewSave();
            // The first run only writes the save; level 8 is then set, since the ad id is asked
            // for from level 5. The check runs in process so the ad object's AppId can be read.
            Run(s, ToTown + "quit\n", "adid", save);
            Change(save, p => p["COTTAGE"] = HostRun.Edit<Data.Cottage>(p["COTTAGE"], c => c.current = 8));
            InProcess(s, Again + "click btn_advertise\nwait 120\nscreen", o =>
            {
                Assert.Equal("stand-in-ad-id", admob.Admob.Instance().AppId);
                Assert.Contains("lb_count: 100", After(o, "UIAdvertise"));
            }, save);
        });
    }

    [Fact]
    public void AnEmptyStartOnTheSameDeviceRestoresOrCancelsTheServersSave()
    {
        WithServer(s =>
        {
            var save = HostRun.NewSave();
            // The first run registers the device. The edited save, with level, gold, gem and a
            // name containing a comma, is sent on the next start, and the server's device then
            // shows level 8.
            Run(s, ToTown, "cloud", save);
            Change(save, p =>
            {
                p["COTTAGE"] = HostRun.Edit<Data.Cottage>(p["COTTAGE"], c => c.current = 8);
                p["PLAYER"] = HostRun.Edit<Data.Player>(p["PLAYER"], x => { x.gold = 1234; x.gem = 5; });
                p["PlayerName"] = "Al,ice";
            });
            Run(s, Again, "cloud", save);
            Assert.Equal(8, s.Store.Devices["cloud"].Level);
            Assert.Equal(1, Count(s, PROTO_CODE.GET_AD_ID)); // from level 5 the start asks for the ad id
            // The panel shows when the home screen opens after the save came: here, back from the level screen.
            const string Offer = ToTown + "click btn_next\nwait 60\nclick btn_cottage\nwait 60\nclick btn_close\nwait 60\nscreen\n";
            // Without a save argument each run starts from an empty folder, so the same device id
            // is offered the server's save. Confirm loads it; cancel keeps level 1, sends
            // CANCEL_SAVE and clears the stored save.
            var o = Run(s, Offer + "click btn_confirm\nwait 600\nclick btn_enter\nwait 600\nscreen\nclick btn_option\nwait 30\nscreen\n", "cloud");
            var offer = After(o.Substring(0, o.LastIndexOf("[UIMain]")), "UIDataRecover");
            Assert.Contains("lb_cottage: 8\n  lb_gold: 1234\n  lb_gem: 5", offer);
            Assert.Equal(5, offer.Split("lb_count:").Length - 1);
            Assert.Contains("lb_gold: 1234", After(o, "UIMain"));
            Assert.Contains("lb_level: 8", After(o, "UIMain"));
            Assert.Contains("lb_playerName: Al,ice", After(o, "UIOption"));
            o = Run(s, Offer + "click btn_cancel\nwait 60\nscreen\n", "cloud");
            Assert.Contains("lb_level: 1", After(o, "UIMain"));
            Assert.Equal(1, Count(s, PROTO_CODE.CANCEL_SAVE));
            Assert.Null(s.Store.Devices["cloud"].Save);
        });
    }

    [Fact]
    public void APaidPurchaseIsSyncedWithItsSku()
    {
        // PurchaseAnswer is set on the type for this process, so it approves purchases only for
        // this test and is set back to refusing in finally, whatever the result.
        UnityEngine.Purchasing.UnityPurchasing.PurchaseAnswer = p => true;
        try
        {
            WithServer(s => InProcess(s, ToTown + "click btn_buyGold\nwait 30\nclick obj_shop(Clone)/btn_buy\nwait 60", o =>
            {
                Assert.Equal(1, Count(s, PROTO_CODE.SYNC_PLAYER));
                Assert.Equal(new[] { "com.solviren.balls.12000coin" }, s.Store.Devices.Values.SelectMany(d => d.Purchases));
            }));
        }
        finally { UnityEngine.Purchasing.UnityPurchasing.PurchaseAnswer = p => false; }
    }

    [Fact]
    public void WithTheServerDownTheGameGoesOnOffline()
    {
        // Starting and then stopping the server leaves an address with nothing listening. The game
        // still reaches town and the mail list without supplies, and writes no exception to its
        // error stream.
        var down = new Server(Settings.Load(GameServer.Program.DefaultSettings));
        down.Start(0);
        down.Stop();
        var o = Run(down, ToTown + "click btn_mail\nwait 30\nscreen\n", "down");
        Assert.Contains("lb_level: 1", After(o, "UIMain"));
        Assert.DoesNotContain("Supplies", After(o, "UIMail"));
        Assert.DoesNotContain("Exception", HostRun.LastErrors);
    }
}
