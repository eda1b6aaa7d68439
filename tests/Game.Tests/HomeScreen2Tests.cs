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
        save = Player(30, 5000, 100, p => { p["COTTAGE"] = Edit<Data.Cottage>(p["COTTAGE"], c => {
            var one = c.GetCountry(1); one.level = 1; one.item3dId = 1; one.collectTimeStart = 0;
            c.GetCountries().Add(new Country { countryId = 2, petPriceReduce = 100, collectTimeStart = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
        });
            p["PET"] = Edit<Data.Pet>(p["PET"], x => x.pets.Add(new BasicPet { petId = 2, status = PET_STATE.UNEQUIP }));
        });
        File.WriteAllText("/tmp/P6/rich", save);
        save = Player(30, 5000, 100, p => p["COTTAGE"] = Edit<Data.Cottage>(p["COTTAGE"], c => {
            c.GetCountries().Add(new Country { countryId = 2, petPriceReduce = 100, collectTimeStart = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
            c.GetCountries().Add(new Country { countryId = 3, petPriceReduce = 100, collectTimeStart = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
        }));
        File.WriteAllText("/tmp/P6/up", save);
        save = Player(28, 5000, 100, p => p["COTTAGE"] = Edit<Data.Cottage>(p["COTTAGE"], c => c.GetCountry(1).level = 1));
        File.WriteAllText("/tmp/P6/deco", save);
        save = Player(30, 5000, 100, p => { p["DUNGEON"] = "00-00-00-01-00-00-00-03-00-00-00-00-00"; });
        File.WriteAllText("/tmp/P6/dung3", save);
        save = Player(30, 5000, 100, p => { p["DUNGEON"] = "00-00-00-01-00-00-00-01-00-00-00-00-00"; p["LastQuitDay"] = "1"; });
        File.WriteAllText("/tmp/P6/dungday", save);
        File.WriteAllText("/tmp/P6/l11", Player(11, 5000, 100));
    }
}
