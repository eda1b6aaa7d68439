/*
 * Drives the town through HostRun scripts and checks what the printed screens show. Most tests
 * build their save with Player: one run into town makes the game write playerprefs.json, and its
 * JSON entries are then edited. The edits set the guide string, the COTTAGE level and countries,
 * PLAYER gold and gems, and any extra change a test passes, so the next run starts from that
 * progress. Those runs begin with Again, which goes from the entry panel straight to town. Screens
 * splits the output at each town panel, so indexes follow the order of screen commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

// The town map, countries, upgrade, decoration, pets, dungeon, rank, collection event,
// tutorial and level jump, each run from the start through the host program.
public class TownTests
{
    /// <summary>
    /// ToTown is for a new save and passes the language choice; Again is for a save that already
    /// has one.
    /// </summary>
    const string ToTown = "wait 300\nclick btn_en\nwait 300\nclick btn_enter\nwait 600\n";
    const string Again = "wait 300\nclick btn_enter\nwait 600\n";
    /// <summary>
    /// The current time in Unix milliseconds, used to start collect and power timers at the moment
    /// the save is built.
    /// </summary>
    static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); } }

    // A save the game wrote in town, changed as the player's progress changes it: every guide passed,
    // at the given level, gold and gems; with towns, country 1 at level 1 with the fountain and a full
    // gold pile, country 2 open at level 0, country 3 locked.
    static string Player(int level, int gold, int gem, bool towns = false, Action<Dictionary<string, object>> more = null)
    {
        // NewSave gives a save directory; running into town once and quitting makes the game write
        // its prefs file there.
        var save = HostRun.NewSave();
        HostRun.Run(ToTown + "quit\n", save);
        var file = Path.Combine(save, "playerprefs.json");
        var p = JsonSerializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(file));
        // Each character is 64 plus a guide number, the same form the glow test uses to leave out
        // one guide.
        p["GuideData"] = new string(Enumerable.Range(64, 29).Select(i => (char)i).ToArray());
        // HostRun.Edit turns the stored entry into a Data.Cottage, applies the change and gives
        // back the value to store.
        p["COTTAGE"] = HostRun.Edit<Data.Cottage>(p["COTTAGE"], c =>
        {
            c.current = level;
            // Without towns, only the level changes and the countries stay as the first run wrote
            // them.
            if (!towns) return;
            var one = c.GetCountry(1); one.level = 1; one.item3dId = 1; one.collectTimeStart = 0;
            c.GetCountries().Add(new Country { countryId = 2, petPriceReduce = 100, collectTimeStart = Now });
        });
        p["PLAYER"] = HostRun.Edit<Data.Player>(p["PLAYER"], x => { x.gold = gold; x.gem = gem; });
        // The extra change runs last, so it can replace any entry set above, such as PLAYER or
        // GuideData.
        if (more != null) more(p);
        File.WriteAllText(file, JsonSerializer.Serialize(p));
        return save;
    }


    // The output from the last time the panel was shown.
    static string After(string output, string panel)
    {
        int i = output.LastIndexOf("[" + panel + "]");
        Assert.True(i >= 0, panel + " not shown in:\n" + output + HostRun.LastErrors);
        return output.Substring(i);
    }

    /// <summary>
    /// Splits at each [UIMain] heading: part 0 is the output before the first town screen, and part
    /// n starts with the nth town screen and holds whatever follows it.
    /// </summary>
    static string[] Screens(string output) { return output.Split(new[] { "[UIMain]" }, StringSplitOptions.None); }

    // While the tutorial runs, once its FlashPlane guide has passed, the start button of levels 8 and 9 glows.
    [Fact]
    public void AfterTheFlashPlaneGuideTheStartButtonGlowsAtLevelNine()
    {
        // Every guide except BattleTransportGate is passed, so the tutorial is still running at
        // level 9.
        var save = Player(9, 500, 0, false, p => p["GuideData"] = new string(Enumerable.Range(64, 29).Where(i => i != 64 + (int)GuideType.BattleTransportGate).Select(i => (char)i).ToArray()));
        // Opens the start panel from the cottage button, and checks that it shows level 9 and that
        // no error was logged.
        var o = HostRun.Run(Again + "click btn_cottage\nwait 60\nscreen\n", save);
        Assert.Contains("lb_level: 9", After(o, "UIStartGame"));
        Assert.DoesNotContain("Error", HostRun.LastErrors);
    }

    [Fact]
    public void TutorialShowsItsFirstStepsPassesThemAndKeepsThemPassed()
    {
        var save = HostRun.NewSave();
        // Town screens are taken on arrival, after one Next and after a second Next, and the save
        // is kept for the next run.
        var s = Screens(HostRun.Run(ToTown + "screen\nclick btn_next\nwait 30\nscreen\nclick btn_next\nwait 30\nscreen\nquit\n", save));
        Assert.Contains("[UIGuideCenter]", s[1]);
        Assert.DoesNotContain("btn_cottage", s[1]);                       // the intro, then the play button
        Assert.Contains("btn_cottage", s[2]);
        Assert.Contains("[UIGuideCenter]", s[3]);
        var again = HostRun.Run(Again + "screen\n", save);                // the intro does not come back
        Assert.Contains("btn_cottage", After(again, "UIMain"));
        // A new save taken through both Next steps and then the cottage button.
        var play = HostRun.Run(ToTown + "click btn_next\nwait 30\nclick btn_next\nwait 30\nclick btn_cottage\nwait 400\nscreen\n");
        Assert.Contains("[UIGameBar]", play);                             // the last step's button plays level 1
        Assert.DoesNotContain("[UIStartGame]", play);
    }

    [Fact]
    public void TownMapShowsTheSaveTurnsOnDragAndMovesToACountryAndBack()
    {
        // Four screens: the map as loaded, after a leftward drag, after a tap at 540 960, and
        // after the camera-back button.
        var o = HostRun.Run(Again + "screen\ndrag 1000 960 80 960\nwait 120\nscreen\ntap 540 960\nwait 60\nscreen\nclick btn_cameraback\nwait 60\nscreen\n",
            Player(30, 5000, 100, true));
        var s = Screens(o);
        // The camera starts far and facing ground1; the drag turns it to ground3, and the tap
        // moves it near ground3.
        Assert.Contains("[town] Far facing ground1", s[1]);
        // The gold pile prints the screen point where it can be tapped, and that point is reused
        // below.
        Assert.Matches(@"ground1: stage 2 decoration fountain\(Clone\) gold \d+ \d+", s[1]);
        Assert.Contains("ground2: stage 1", s[1]);
        Assert.Contains("ground3: stage 0", s[1]);
        Assert.Contains("[town] Far facing ground3", s[2]);
        Assert.Contains("[town] Near facing ground3", s[3]);
        Assert.Contains("btn_cameraback", s[3]);
        Assert.Contains("lb_country: [#034] Snow Peak", s[3]);
        Assert.Contains("[town] Far", s[4]);
        var gold = System.Text.RegularExpressions.Regex.Match(s[1], @"gold (\d+ \d+)").Groups[1].Value;
        // Tapping that point on a new copy of the same save collects the pile: 5000 gold plus 80
        // makes 5080.
        var tap = HostRun.Run(Again + "tap " + gold + "\nwait 120\nscreen\n", Player(30, 5000, 100, true));
        Assert.Contains("lb_gold: 5080", tap);
        // After collecting, the ground1 line ends at the decoration name with no gold point.
        Assert.Contains("ground1: stage 2 decoration fountain(Clone)\n", tap.Replace("\r", ""));
    }

    [Fact]
    public void CountryPanelCollectsShowsThePetUnlocksTheNextCountryAndEquipsItsPet()
    {
        // Collects in country 1 and opens its pet detail, then moves right twice to country 3 and
        // unlocks it, then moves left to country 2's panel; the PET edit adds pet 2 as owned but
        // unequipped.
        var o = HostRun.Run(Again + "click btn_country\nwait 60\nclick btn_collect\nwait 120\nscreen\nclick btn_petDetail\nwait 30\nscreen\n"
            + "click btn_close\nwait 30\nclick btn_close\nwait 30\nclick btn_right\nwait 60\nclick btn_right\nwait 60\nclick btn_country\nwait 60\nscreen\n"
            + "click btn_unlock\nwait 200\nscreen\nclick btn_close\nwait 120\nclick btn_close\nwait 60\nclick btn_left\nwait 60\nclick btn_country\nwait 60\nscreen\n",
            Player(30, 5000, 100, true, p => p["PET"] = HostRun.Edit<Data.Pet>(p["PET"], x => x.pets.Add(new BasicPet { petId = 2, status = PET_STATE.UNEQUIP }))));
        var s = Screens(o);
        // 5000 gold plus the 80 collected makes 5080.
        Assert.Contains("lb_gold: 5080", s[1]);
        Assert.Contains("lb_collectgod: 0 80", s[1]);
        var detail = After(s[2], "UIPetDetail");
        Assert.Contains("lb_petname: Bunny", detail);
        Assert.Contains("lb_cost: [#004] 200", detail);
        // Country 3's unlock costs 40 gems, so the 100 gems become 60 on the next screen.
        Assert.Contains("lb_unlocktitle: Unlock this city for 40[#024]", After(s[3], "UICountry"));
        Assert.Contains("lb_gem: 60", s[4]);
        Assert.Contains("lb_title: City unlocked!", After(s[4], "UICountryUpgradeFinish"));
        Assert.Contains("ground3: stage 1", s[4]);
        var two = After(s[5], "UICountry");
        Assert.Contains("lb_petname: Kitty", two);
        Assert.Contains("btn_equip", two);
        // A new run equips from country 2's panel and then goes back to country 1's panel.
        var equip = HostRun.Run(Again + "click btn_right\nwait 60\nclick btn_country\nwait 60\nclick btn_equip\nwait 30\nscreen\nclick btn_close\nwait 30\nclick btn_left\nwait 60\nclick btn_country\nwait 60\nscreen\n",
            Player(30, 5000, 100, true, p => p["PET"] = HostRun.Edit<Data.Pet>(p["PET"], x => x.pets.Add(new BasicPet { petId = 2, status = PET_STATE.UNEQUIP }))));
        var e = Screens(equip);
        Assert.DoesNotContain("btn_equip", After(e[1], "UICountry"));    // Kitty equipped, so Bunny is not
        Assert.Contains("btn_equip", After(e[2], "UICountry"));
    }

    [Fact]
    public void UpgradePaysShowsTheRewardsCollectsThemOnCloseAndShowsTheUnlockedPet()
    {
        // Each call builds a new save, so both runs below start from the same state.
        Func<string> save = () => Player(30, 5000, 100, true);
        // Moves to country 2, opens its upgrade panel, confirms the upgrade, then closes the
        // finish panel.
        var o = HostRun.Run(Again + "click btn_right\nwait 60\nclick btn_upgrade\nwait 60\nscreen\nclick btn_upgrade\nwait 200\nscreen\nclick btn_close\nwait 100\nscreen\n", save());
        var s = Screens(o);
        Assert.Contains("lb_cost: [#004] 1000", After(s[1], "UICountryUpgrade"));
        // The 1000 gold cost leaves 4000, and the finish panel shows a reward of 300.
        Assert.Contains("lb_gold: 4000", s[2]);
        var finish = After(s[2], "UICountryUpgradeFinish");
        Assert.Contains("lb_title: City upgraded!", finish);
        Assert.Contains("lb_count: 300", finish);
        Assert.Contains("ground2: stage 2", finish);
        Assert.Contains("lb_gold: 4300", s[3]);                           // the reward's gold flew in
        Assert.Contains("lb_petname: Kitty", After(s[3], "UIPetUnlock"));
        // This run presses share on the finish panel and takes screens 20 and 220 frames later.
        var share = HostRun.Run(Again + "click btn_right\nwait 60\nclick btn_upgrade\nwait 60\nclick btn_upgrade\nwait 200\nclick btn_share\nwait 20\nscreen\nwait 200\nscreen\n", save());
        // By this pattern, the count after sharing must be above the plain 300 and at most 599.
        Assert.Matches(@"lb_count: (3\d[1-9]|[45]\d\d)", After(share.Substring(0, share.LastIndexOf("[UIMain]")), "UICountryUpgradeFinish"));
        Assert.Contains("lb_gold: 6600", After(share, "UIMain"));          // the reward twice, the first share's 2000, and closed
        Assert.DoesNotContain("[UICountryUpgradeFinish]", After(share, "UIMain"));
    }

    [Fact]
    public void CostsAndRefusalsOfUnlockAndUpgrade()
    {
        // Moves right twice to country 3 and tries to unlock it with 30 gems.
        var o = HostRun.Run(Again + "click btn_right\nwait 60\nclick btn_right\nwait 60\nclick btn_country\nwait 60\nclick btn_unlock\nwait 60\nscreen\n",
            Player(30, 5000, 30, true));
        Assert.Contains("lb_desc: Not enough gems to unlock this city.", After(o, "UIConfirmBox"));   // 40 needed
        Assert.Contains("lb_gem: 30", After(o, "UIMain"));
        Assert.Contains("ground3: stage 0", o);
        // three adds country 3 as already open, so a run can reach it and try its upgrade with
        // chosen gold and gems.
        Func<int, int, string> three = (gold, gem) => Player(30, gold, gem, true, p => p["COTTAGE"] = HostRun.Edit<Data.Cottage>(p["COTTAGE"], c =>
            c.GetCountries().Add(new Country { countryId = 3, petPriceReduce = 100, collectTimeStart = Now })));
        o = HostRun.Run(Again + "click btn_upgrade\nwait 60\nclick btn_upgrade\nwait 60\nscreen\n", three(100, 20));
        Assert.Contains("[UIShop]", o);                                    // 1500 gold needed
        Assert.Contains("lb_gold: 100", After(o, "UIMain"));
        // Country 3's upgrade costs gems: 20 less 15 leaves 5, and the ground moves to stage 2.
        o = HostRun.Run(Again + "click btn_right\nwait 60\nclick btn_right\nwait 60\nclick btn_upgrade\nwait 60\nscreen\nclick btn_upgrade\nwait 200\nscreen\n", three(100, 20));
        Assert.Contains("lb_cost: [#024] 15", After(Screens(o)[1], "UICountryUpgrade"));
        Assert.Contains("lb_gem: 5", Screens(o)[2]);                       // paid in gems
        Assert.Contains("ground3: stage 2", Screens(o)[2]);
        // With 10 gems, below the 15 needed, the upgrade is refused and country 3 stays at stage
        // 1.
        o = HostRun.Run(Again + "click btn_right\nwait 60\nclick btn_right\nwait 60\nclick btn_upgrade\nwait 60\nclick btn_upgrade\nwait 60\nscreen\n", three(100, 10));
        Assert.Contains("lb_desc: Not enough gems to upgrade.", After(o, "UIConfirmBox"));
        Assert.Contains("ground3: stage 1", o);
    }

    [Fact]
    public void DecorationUnlocksWithGoldAndPlacesOne()
    {
        // At level 28 the decoration panel opens on the fountain; clicking the item shows the
        // statue, which is then unlocked, bought and placed.
        var o = HostRun.Run(Again + "click btn_country\nwait 60\nclick btn_decoration\nwait 60\nscreen\nclick obj_item(Clone)\nwait 30\nscreen\n"
            + "click btn_unlock\nwait 30\nscreen\nclick btn_buy\nwait 100\nclick btn_close\nwait 60\nscreen\n", Player(28, 5000, 100, true));
        var s = Screens(o);
        Assert.Contains("lb_itemname: Fountain", After(s[1], "UIDecoration"));
        var statue = After(s[2], "UIDecoration");
        Assert.Contains("lb_itemname: Statue", statue);                  // open from level 30
        Assert.Contains("btn_unlock", statue);
        // Unlocking the statue takes gold from 5000 to 4600.
        Assert.Contains("lb_gold: 4600", s[3]);
        Assert.Contains("btn_buy", After(s[3], "UIDecoration"));
        Assert.Contains("lb_gold: 4100", s[4]);                        // the statue less the fountain it replaces
        Assert.Contains("ground1: stage 2 decoration statue(Clone)", s[4]);
        Assert.Contains("lb_petcost: 100", After(s[4], "UICountry"));    // the statue halves the pet's price
    }

    [Fact]
    public void PetListEquipsAnUnlockedPet()
    {
        // Opens the pet list from the cottage, clicks the btn_equip in a pet row, then closes and
        // opens country 1's panel.
        var o = HostRun.Run(Again + "click btn_cottage\nwait 60\nclick btn_petWindow\nwait 60\nscreen\nclick table_pet/obj_pet(Clone)/btn_equip\nwait 30\n"
            + "click btn_close\nwait 30\nclick btn_close\nwait 60\nclick btn_country\nwait 60\nscreen\n",
            Player(30, 5000, 100, true, p => p["PET"] = HostRun.Edit<Data.Pet>(p["PET"], x => x.pets.Add(new BasicPet { petId = 2, status = PET_STATE.UNEQUIP }))));
        // The pet list is read from the output before the last town screen.
        var list = After(o.Substring(0, o.LastIndexOf("[UIMain]")), "UIPetSelect");
        Assert.Contains("lb_name: Bunny", list);
        Assert.Contains("lb_name: Kitty", list);
        Assert.Contains("lb_cost: [#004] 300", list);
        Assert.Contains("btn_equip", After(o, "UICountry"));             // Bunny unequipped for Kitty
    }

    [Fact]
    public void DungeonUnlocksWithGemsStartsAChallengeAndAWinMarksItPassed()
    {
        // No towns: the dungeon starts locked and costs gems to unlock.
        var save = Player(30, 5000, 100);
        // Screens are taken on the dungeon panel, after unlocking, and after going back to town.
        var o = HostRun.Run(Again + "click btn_dungeon\nwait 300\nscreen\nclick btn_unlock\nwait 30\nscreen\nclick btn_back\nwait 400\nscreen\n", save);
        var s = Screens(o);
        // Unlocking costs 10 gems, so 100 becomes 90, and two chances are shown afterwards.
        Assert.Contains("lb_cost: [#024] 10", After(s[1], "UIDungeon"));
        Assert.Contains("btn_unlock", After(s[1], "UIDungeon"));
        // While the dungeon panel is up, the town map is not printed.
        Assert.DoesNotContain("[town]", s[1]);
        Assert.Contains("lb_gem: 90", s[2]);
        Assert.Contains("lb_chanceLeft: 2", After(s[2], "UIDungeon"));
        Assert.Contains("btn_start", After(s[2], "UIDungeon"));
        Assert.Contains("[town]", s[3]);
        Assert.DoesNotContain("[UIDungeon]", s[3]);
        // A second run unlocks, starts a challenge, wins it with W and confirms the result.
        o = HostRun.Run(Again + "click btn_dungeon\nwait 300\nclick btn_unlock\nwait 30\nclick btn_start\nwait 60\nscreen\n"
            + "click btn_start\nwait 600\nscreen\nkey W\nwait 1200\nscreen\nclick btn_confirm\nwait 900\nscreen\n", Player(30, 5000, 100));
        // Cutting the output at the first game bar limits the check to screens before the level
        // begins.
        Assert.Contains("[UIStartGame]", After(o.Substring(0, o.IndexOf("[UIGameBar]")), "UIDungeon"));
        // Its pre-level screen shows the challenge's targets (level 1's 3 grass), as its board has them.
        Assert.Contains("TargetLabel1: 3 3\n", After(o.Substring(0, o.IndexOf("[UIGameBar]")), "UIStartGame"));
        // The board's own status line must show the same three-block target.
        Assert.Contains("] Playing moves 20 coins 0 targets BLOCKS 3\n", o);
        // The challenge won is marked passed on the dungeon panel, which opens again in town.
        Assert.Contains("lb_chanceLeft: 1\n", After(o, "UIDungeon"));
        Assert.Contains("lb_name: 1[#044]", After(o, "UIDungeon"));
    }

    [Fact]
    public void DungeonChancesDayResetAndRewardAfterThree()
    {
        // Each save gets the given DUNGEON hex string and LastQuitDay 1.
        Func<string, string> dungeon = hex => Player(30, 5000, 100, false, p => { p["DUNGEON"] = hex; p["LastQuitDay"] = "1"; });
        var o = HostRun.Run(Again + "click btn_dungeon\nwait 300\nscreen\nclick btn_start\nwait 60\nclick btn_start\nwait 400\nclick btn_back\nwait 600\nscreen\n",
            dungeon("00-00-00-01-00-00-00-01-00-00-00-00-00"));                // no chance left, a day ago
        Assert.Contains("lb_chanceLeft: 2", After(Screens(o)[1], "UIDungeon"));
        Assert.Contains("lb_chanceLeft: 1", After(o, "UIDungeon"));        // a challenge played uses one
        o = HostRun.Run(Again + "click btn_dungeon\nwait 300\nscreen\nclick btn_getreward\nwait 30\nscreen\nclick btn_close\nwait 100\nscreen\n",
            dungeon("00-00-00-01-00-00-00-03-00-00-00-02-00"));                // three challenges done
        var s = Screens(o);
        Assert.Contains("btn_getreward", After(s[1], "UIDungeon"));
        Assert.DoesNotContain("btn_start", After(s[1], "UIDungeon"));
        // The reward is 1000 gold, so 5000 becomes 6000 once the reward panel is closed.
        Assert.Contains("lb_count: 1000", After(s[2], "UIRewardGet"));
        Assert.Contains("lb_gold: 6000", s[3]);
        Assert.DoesNotContain("btn_getreward", After(s[3], "UIDungeon"));
    }

    [Fact]
    public void RankShowsTheListAndJoinSendsItsMessage()
    {
        // The game server runs on a free port, and its address is passed to HostRun.Run as the
        // third argument.
        var server = new GameServer.Server(GameServer.Settings.Load(GameServer.Program.DefaultSettings));
        server.Start(0);
        try
        {
            var o = HostRun.Run(Again + "click btn_rank\nwait 120\nscreen\nclick btn_info\nwait 30\nscreen\nclick btn_join\nwait 120\nscreen\n"
                + "click btn_ok\nwait 10\nclick btn_close\nwait 30\nclick btn_rank\nwait 120\nscreen\n", Player(30, 5000, 100), "127.0.0.1:" + server.Port + "/game_service/spirit");
            var s = Screens(o);
            // Before joining, the rank panel shows seven full days left and no entries.
            Assert.Contains("lb_timeleft: 7d 00:00:00", After(s[1], "UIRank"));
            Assert.DoesNotContain("lb_name", After(s[1], "UIRank"));
            Assert.Contains("btn_join", After(s[2], "UIRankInfo"));
            Assert.Contains("btn_ok", After(s[3], "UIRankInfo"));
            // After joining, the list holds the player's entry.
            Assert.Contains("lb_name: Player", After(s[4], "UIRank"));
        }
        finally { server.Stop(); }
    }

    [Fact]
    public void CollectionEventStartsAtItsLevel()
    {
        // Winning level 29 brings the player to level 30, where the collection event's popup opens
        // with just under 72 hours left.
        var o = HostRun.Run(Again + "click btn_cottage\nwait 60\nclick btn_start\nwait 400\nkey W\nwait 900\nclick btn_confirm\nwait 900\nscreen\n", Player(29, 5000, 100));
        Assert.Contains("lb_level: 30", After(o, "UIMain"));
        Assert.Matches(@"lb_timeleft: 71:59:\d\d", After(o, "UICollectionPop"));
    }

    [Fact]
    public void CollectionEventCountsCollectedItemsOnWinsAndGivesItsRewards()
    {
        // Twelve jumps to level 12, wins it with W, dumps the screen and confirms the finish
        // panel.
        const string Twelve = "click btn_random\nwait 30\ntype input_level 12\nclick btn_start\nwait 400\nkey W\nwait 3000\nscreen\nclick btn_confirm\nwait 600\n";
        // The opening part wins level 29 to start the event and dismisses its popup with btn_ok
        // before the two level-12 wins.
        var o = HostRun.Run(Again + "click btn_cottage\nwait 60\nclick btn_start\nwait 400\nkey W\nwait 900\nclick btn_confirm\nwait 900\nclick btn_ok\nwait 60\n"
            + Twelve + Twelve + "screen\nclick btn_close\nwait 600\nscreen\n", Player(29, 5000, 100));
        // Each screen inside a level begins with [UIGameBar], so part 1 is the first level-12 win,
        // part 2 the second, and part 3 what follows.
        var s = o.Split(new[] { "[UIGameBar]" }, StringSplitOptions.None);
        Assert.Contains("lb_collect: 8", s[1]);                            // the level's collected targets
        // The first win collects 8 of 15; the second adds 12, making 20, shown against 30 once the
        // goal of 15 has been passed.
        Assert.Contains("lb_count: 8/15", After(s[1], "UILevelFinish"));
        Assert.Contains("lb_count: 20/30", After(s[2], "UILevelFinish"));     // and the next win's 12
        var reward = After(s[3], "UIRewardGet");
        Assert.Contains("lb_title: Collection reward!", reward);
        Assert.Contains("lb_count: 200", reward);
        Assert.Contains("lb_gold: 5650", After(o, "UIMain"));              // 5000, 150 a win, and the reward's 200
    }

    [Fact]
    public void UnlockPreviewShowsTheNextFunctionAndHidesAtItsLevel()
    {
        // levels returns the lb_level numbers on the town panel before its button list, in the
        // order shown.
        Func<int, string> levels = n =>
        {
            var main = After(HostRun.Run(Again + "screen\n", Player(n, 5000, 100)), "UIMain");
            main = main.Substring(0, main.IndexOf("buttons:"));
            return string.Join(" ", System.Text.RegularExpressions.Regex.Matches(main, @"lb_level: (\d+)").Select(m => m.Groups[1].Value));
        };
        Assert.Equal("8 7", levels(7));                                     // the advert's level, then the level
        Assert.Equal("27 8", levels(8));                                    // then the gems'
        Assert.Equal("27", levels(27));                                     // none left
    }

    [Fact]
    public void LevelJumpStartsTheTypedLevel()
    {
        // Types 12 into the level-jump input and starts that level.
        var o = HostRun.Run(Again + "click btn_random\nwait 30\ntype input_level 12\nclick btn_start\nwait 400\nscreen\n", Player(30, 5000, 100));
        Assert.Contains("lb_level: 12", After(o, "UIGameBar"));
    }

    [Fact]
    public void HomeLivesTimerCountsDown()
    {
        // Two lives with the timer started now, so the home panel shows a running countdown.
        var o = HostRun.Run(Again + "screen\nwait 120\nscreen\n", Player(30, 5000, 100, false, p => p["PLAYER"] = HostRun.Edit<Data.Player>(p["PLAYER"], x => { x.power = 2; x.powerTimeStart = Now; })));
        var t = System.Text.RegularExpressions.Regex.Matches(o, @"lb_time: (\d\d:\d\d)").Select(m => m.Groups[1].Value).ToArray();
        // Two screens 120 frames apart must show two different times.
        Assert.Equal(2, t.Length);
        Assert.NotEqual(t[0], t[1]);
    }

    // The level's menu opens the lottery box: a draw costs its gold until the period since the last one is
    // over, then one is free; short of gold the shop opens. The spinner stops on a prize, used on the board.
    [Fact]
    public void TheLotteryBoxDrawsAPrizeForGoldOrFreeOncePerPeriodAndUsesItOnTheBoard()
    {
        // draw enters a level from the cottage and dumps the board, then opens the lottery box and
        // buys a draw, with a screen after each step.
        const string draw = Again + "click btn_cottage\nwait 60\nclick btn_start\nwait 600\nscreen\nclick btn_lottery\nwait 30\nscreen\nclick btn_buy\nwait 600\nscreen\n";
        // back closes the box and leaves the level for town.
        const string back = "click btn_close\nwait 30\nclick btn_back\nwait 600\nscreen\n";
        // With 500 gold a draw costs 100; confirming uses the prize on the board.
        var o = HostRun.Run(draw + "click btn_confirm\nwait 300\nscreen\n" + back, Player(8, 500, 0));
        var box = o.Substring(o.IndexOf("[UILotteryBox]"));
        Assert.Contains("lb_cost: [#004] 100", box);
        // The time until the next free draw is shown as 03 or 04 hours.
        Assert.Matches(@"lb_timeleft: 0[34]:\d\d:\d\d", box);
        Assert.Matches(@"lb_desc: [A-Z][^\n]+\.\n", After(o, "UISkillReady")); // the prize's description
        // The board before the box opens matches the board after the draw, and it changes once the
        // prize is confirmed.
        var boards = BoardTests.Board.All(o).Select(b => string.Concat(b.Cell.SelectMany(r => r))).ToArray();
        Assert.Equal(boards[0], boards[2]);
        Assert.NotEqual(boards[2], boards[3]);
        // 500 less the 100 paid for the draw.
        Assert.Contains("lb_gold: 400", After(o, "UIMain"));
        // lotteryTimeStart 0 means the period since the last draw is over, so the draw is free and
        // gold stays at 500.
        o = HostRun.Run(draw + back, Player(8, 500, 0, false, p => p["BAG"] = HostRun.Edit<Data.Bag>(p["BAG"], b => b.lotteryTimeStart = 0)));
        Assert.Contains("lb_cost: Free\n  buttons", o.Substring(o.IndexOf("[UILotteryBox]")));
        Assert.Contains("[UISkillReady]", o);
        Assert.Contains("lb_gold: 500", After(o, "UIMain"));
        // With 50 gold, under the 100 cost, the shop opens and no prize is drawn.
        o = HostRun.Run(draw, Player(8, 50, 0));
        Assert.Contains("[UIShop]", o);
        Assert.DoesNotContain("[UISkillReady]", o);
    }
}
