using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

// Issue 6's jobs: the town map, countries, upgrade, decoration, pets, lottery, dungeon, rank, collection
// event, tutorial, level jump and unlock preview, each run from the start through the host program.
public class HomeScreen2Tests
{
    const string ToTown = "wait 300\nclick btn_en\nwait 300\nclick btn_enter\nwait 600\n";
    const string Again = "wait 300\nclick btn_enter\nwait 600\n";

    // A save the game wrote in town, changed as the player's progress changes it: the guide done
    // (every guide type saved as passed), at the given level, with the given gold and gems.
    static string Player(int level, int gold, int gem, Action<Dictionary<string, object>> more = null)
    {
        var save = HostRun.NewSave();
        HostRun.Run(ToTown + "quit\n", save);
        var file = Path.Combine(save, "playerprefs.json");
        var p = JsonSerializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(file));
        p["GuideData"] = new string(Enumerable.Range(64, 29).Select(i => (char)i).ToArray());
        p["COTTAGE"] = Edit<Data.Cottage>(p["COTTAGE"], c => c.current = level);
        p["PLAYER"] = Edit<Data.Player>(p["PLAYER"], x => { x.gold = gold; x.gem = gem; });
        if (more != null) more(p);
        File.WriteAllText(file, JsonSerializer.Serialize(p));
        return save;
    }

    static string Edit<T>(object saved, Action<T> change)
    {
        var s = BinarySerializeFactory.GetSerilizer();
        T value = s.Deserialize<T>(saved.ToString());
        change(value);
        string hex = null;
        s.Serialize(value, ref hex);
        return hex;
    }

    [Fact]
    public void Scratch()
    {
        var save = Player(30, 5000, 100);
        File.WriteAllText("/tmp/P6/save30", save);
    }
}
