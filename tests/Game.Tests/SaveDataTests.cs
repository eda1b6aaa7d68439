/*
 * Writes a Player, a Bag and a Dungeon each to a hex string with ToDataSteam, turns that string
 * back into bytes with Utility.ToHexBytes, and reads the bytes into a new object with ToStruct. It
 * then checks that every field set before writing comes back with the same value.
 */
using System.Collections.Generic;
using Data;
using Xunit;

// The save format: each data class written to its hex string and read back keeps its values.
public class SaveDataTests
{
    static byte[] Bytes(string hex) { return Utility.ToHexBytes(hex); }

    [Fact]
    public void PlayerBagAndDungeonSurviveTheirSaveStrings()
    {
        var p = new Player { gold = 1234, gem = 7, power = 3, powerTimeStart = 9876543210L, musicOn = false, sfxOn = true, autoLockOn = true, startGuide = 4 };
        // One string variable is passed by ref to all three ToDataSteam calls, and each one is
        // read back right after it is written.
        string s = null;
        p.ToDataSteam(ref s);
        var p2 = new Player();
        p2.ToStruct(Bytes(s));
        Assert.Equal((1234, 7, 3, 9876543210L, false, true, true, 4),
            (p2.gold, p2.gem, p2.power, p2.powerTimeStart, p2.musicOn, p2.sfxOn, p2.autoLockOn, p2.startGuide));

        // The count of 40000 is above 32767, and both times are above int.MaxValue, so the round
        // trip covers values wider than a short or an int.
        var bag = new Bag { items = new List<BagItem> { new BagItem { itemId = 13, count = 2 }, new BagItem { itemId = 1, count = 40000 } },
            item3dUnlock = new List<int> { 3, 1 }, lotteryTimeStart = 5000000000L };
        bag.ToDataSteam(ref s);
        var bag2 = new Bag();
        bag2.ToStruct(Bytes(s));
        Assert.Equal(new[] { (13, 2), (1, 40000) }, bag2.items.ConvertAll(i => (i.itemId, i.count)).ToArray());
        Assert.Equal(new[] { 3, 1 }, bag2.item3dUnlock);
        Assert.Equal(5000000000L, bag2.lotteryTimeStart);

        var d = new Dungeon { curDungeon = 1, curChallenge = 2, chanceLeft = 0, getreward = true };
        d.ToDataSteam(ref s);
        var d2 = new Dungeon();
        d2.ToStruct(Bytes(s));
        Assert.Equal((1, 2, 0, true), (d2.curDungeon, d2.curChallenge, d2.chanceLeft, d2.getreward));
    }
}
