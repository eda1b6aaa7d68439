/*
 * Holds one scene's saved progress: its level, placed 3D item, pet price percent and the moment
 * gold began to accrue. Gold grows linearly from collectTimeStart at the level's hourly speed from
 * the scene template, capped at the level's capacity, and TryCollect hands it to the player proxy
 * and restarts the clock. LoadData creates the scene's pet and registers UpdateCollect with
 * TimeManager. That callback raises UI notifications only when the gold amount or the full state
 * changes, and unregisters itself once the cottage holds a different object for this id.
 */
using System;
using System.Collections.Generic;
using UNetPkg;

[Serializable]
public class Country
{
    public int countryId;
    public int level;
    public int item3dId;
    /// <summary>
    /// Pet price as a percent of normal; 100 means no reduction.
    /// </summary>
    public int petPriceReduce;
    /// <summary>
    /// Server time when accrual began; the 3600000 divisor in GoldCollect treats it as
    /// milliseconds.
    /// </summary>
    public long collectTimeStart;
    [NonSerialized]
    private int goldShown;
    [NonSerialized]
    private bool goldAvaliable;

    /// <summary>
    /// Used by Cottage.ToStructReader, which fills every field from the stream afterwards.
    /// </summary>
    public Country()
    {
    }

    public Country(int _countryId)
    {
        countryId = _countryId;
        level = 0;
        item3dId = 0;
        petPriceReduce = 100;
        // Starting the clock now gives a new scene zero gold.
        collectTimeStart = Utility.GetCurrentServerTime();
    }

    ScenesTemplate GetTemplate()
    {
        return ProxyManager.scenesTemplateProxy.GetTemplateById(countryId);
    }

    int GetLevelValue(string values)
    {
        List<int> list = new List<int>();
        Utility.ParseIntString(values, ref list, ',');
        // One comma-separated entry per level, indexed directly by the zero-based level.
        return list[level];
    }

    // gold_capacity: gold held at each level; gold_collect_speed: gold made per hour at each level
    public float GoldMax
    {
        get
        {
            return GetLevelValue(GetTemplate().gold_capacity);
        }
    }

    float GoldSpeed
    {
        get
        {
            return GetLevelValue(GetTemplate().gold_collect_speed);
        }
    }

    public int GoldCollect
    {
        get
        {
            long timepassed = Utility.GetCurrentServerTime() - collectTimeStart;
            // E.g. speed 600 per hour after 1800000 ms: 1800000 * 600 / 3600000 = 300, capped at
            // GoldMax; the int cast drops any fraction.
            return (int)Math.Min(GoldMax, timepassed * GoldSpeed / 3600000f);
        }
    }

    public int collectTimeLeft
    {
        get
        {
            // E.g. capacity 1200 at 600 per hour fills in 2 hours, which is 7200000 ms.
            long fullTime = (long)(GoldMax / GoldSpeed * 3600000f);
            long timeleft = collectTimeStart + fullTime - Utility.GetCurrentServerTime();
            // Clamped at 0, so GoldCollectAvaliable stays true once the store is full.
            return timeleft > 0 ? (int)timeleft : 0;
        }
    }

    public bool GoldCollectAvaliable
    {
        get
        {
            return collectTimeLeft <= 0;
        }
    }

    public void LoadData()
    {
        BasicPet pet = ProxyManager.petProxy.NewPet(GetTemplate().unlock_pet);
        pet.country = this;
        // Seeding the caches means the first tick notifies only on a real change.
        goldShown = GoldCollect;
        goldAvaliable = GoldCollectAvaliable;
        TimeManager.Instance.PushTimeEvent(UpdateCollect);
    }

    void UpdateCollect(long timeDelta)
    {
        // a save recovered from the server replaces the cottage and its countries
        if (ProxyManager.cottageProxy.cottage.GetCountry(countryId) != this)
        {
            TimeManager.Instance.RemoveTimeEvent(UpdateCollect);
            return;
        }
        int gold = GoldCollect;
        if (gold != goldShown)
        {
            goldShown = gold;
            GameManager.GetSingleton().SendNotification("GoldCollect");
        }
        GameManager.GetSingleton().SendNotification("GoldCollectTime");
        bool avaliable = GoldCollectAvaliable;
        if (avaliable != goldAvaliable)
        {
            goldAvaliable = avaliable;
            if (MapManager.Instance != null)
            {
                MapManager.Instance.ShowGold(countryId, avaliable);
            }
        }
    }

    public bool TryCollect()
    {
        int gold = GoldCollect;
        // Without gold the clock is left running.
        if (gold <= 0)
        {
            return false;
        }
        collectTimeStart = Utility.GetCurrentServerTime();
        // Matches the fresh GoldCollect of 0, so the next tick does not notify again.
        goldShown = 0;
        ProxyManager.playerProxy.GoldChange(-1 * gold, false);
        GameManager.GetSingleton().SendNotification("GoldCollect");
        MessageDispatcher.PostMessage(RSMessageType.GOLD_COLLECT);
        return true;
    }

    public bool GetMaxLevel()
    {
        List<int> capacity = new List<int>();
        Utility.ParseIntString(GetTemplate().gold_capacity, ref capacity, ',');
        // The last capacity entry is the top level; three entries give max level 2.
        return level >= capacity.Count - 1;
    }

    // upgrade_2 / upgrade_3: cost of reaching level 2 / 3, written "PriceType,cost", e.g. "1,500" is 500 gold
    List<int> GetUpgradeInfo()
    {
        ScenesTemplate st = GetTemplate();
        List<int> info = new List<int>();
        // Level 0 reads upgrade_2, any other level reads upgrade_3.
        Utility.ParseIntString(level == 0 ? st.upgrade_2 : st.upgrade_3, ref info, ',');
        return info;
    }

    public int GetUpgradeCost()
    {
        return GetUpgradeInfo()[1];
    }

    public PriceType GetUpgradeCostType()
    {
        return (PriceType)GetUpgradeInfo()[0];
    }

    public bool CanUpgrade()
    {
        if (GetMaxLevel())
        {
            return false;
        }
        // Every non-gold price type is checked against gems.
        if (GetUpgradeCostType() == PriceType.Gold)
        {
            return ProxyManager.playerProxy.HasEnoughGold(GetUpgradeCost());
        }
        return ProxyManager.playerProxy.HasEnoughGem(GetUpgradeCost());
    }

    public void Upgrade()
    {
        // Incrementing first makes rewards[level] pick the reward of the new level: going from 0
        // to 1 reads entry 1, so entry 0 is never used here.
        level++;
        string[] rewards = GetTemplate().unlock_reward.Split(';');
        ProxyManager.playerProxy.GetReward(rewards[level]);
        CheckPetUnlock();
        GameManager.GetSingleton().SendNotification("CountryUpgrade", countryId);
        MessageDispatcher.PostMessage(RSMessageType.SCENSE_UPGRADE);
    }

    // the scene's pet opens when the scene reaches the pet's unlock_val level
    public void CheckPetUnlock()
    {
        int petId = GetTemplate().unlock_pet;
        BasicPet pet = ProxyManager.petProxy.FindPet(petId);
        // level is zero-based, hence level + 1; unlock_val 2 opens the pet once level reaches 1.
        if (!pet.HasUnlocked() && level + 1 >= ProxyManager.petTemplateProxy.GetTemplateById(petId).unlock_val)
        {
            pet.Unlock();
        }
    }

    // function "1,N": pets of this scene cost N percent
    public void UpdateItemFunction(int _item3dId)
    {
        item3dId = _item3dId;
        Item3DTemplate template = ProxyManager.item3DTemplateProxy.GetTemplateById(item3dId);
        List<int> functionList = new List<int>();
        Utility.ParseIntString(template.function, ref functionList, ',');
        // Reset first so an item without a type-1 function removes an earlier discount.
        petPriceReduce = 100;
        if (functionList.Count > 1 && functionList[0] == 1)
        {
            petPriceReduce = functionList[1];
        }
    }

    public void ToDataSteamWriter(ref LanraRel.ByteStreamWriter bsw)
    {
        // Field order must match ToStructReader.
        bsw.WriteInt(countryId);
        bsw.WriteInt(level);
        bsw.WriteInt(item3dId);
        bsw.WriteInt(petPriceReduce);
        bsw.WriteLong(collectTimeStart);
    }

    public void ToStructReader(ref LanraRel.ByteStreamReader bsr)
    {
        countryId = bsr.ReadInt();
        level = bsr.ReadInt();
        item3dId = bsr.ReadInt();
        petPriceReduce = bsr.ReadInt();
        collectTimeStart = bsr.ReadLong();
    }
}
