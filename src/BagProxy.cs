/*
 * Keeps the player's item counts, 3D unlock ids and a lottery countdown. The Bag is persisted to
 * PlayerPrefs through the binary serializer, but synced over the network with Bag's own hex
 * stream. LoadData rebuilds lotteryLeft from the saved start time and server time. After that,
 * UpdateLottery ticks count it down and unregister at zero. Most accessors expect LoadData or
 * RecoverFromNet to have assigned bag.
 */
using UnityEngine;
using System.Collections.Generic;
using PureMVC.Patterns;
using Data;
using UNetPkg;
using Resource;

public class BagProxy : Proxy, IDataSyncable
{
    public Bag bag;
    public bool highAdvanceLotteryRate;
    public long lotteryLeft;
    public bool unlockPop;
    public int unlockHole;
    public int freeUse;
    public BagProxy() : base("BagProxy")
    {

    }
    public override void Reset()
    {
    }

    public bool HasBagItem(int itemid)
    {
        // Unlike GetBagItem, there is no bag null check, so the bag must already be loaded.
        BagItem item = bag.items.Find(x => x.itemId == itemid);
        if (null == item)
        {
            return false;
        }
        return item.count > 0;
    }
    public BagItem GetBagItem(int itemid)
    {
        if (null == bag)
        {
            return null;
        }
        return bag.items.Find(x => x.itemId == itemid);
    }

    public bool HasItem3dUnlock(int item3did)
    {
        if (null == bag)
        {
            return false;
        }
        return bag.item3dUnlock.Contains(item3did);
    }

    public void AddItem3dUnlock(int item3did)
    {
        if (null == bag)
        {
            return;
        }
        if (bag.item3dUnlock.Contains(item3did))
        {
            return;
        }
        bag.item3dUnlock.Add(item3did);
    }


    public BagItem AddBagItem(int itemid, int count)
    {
        // Item id 17 is never stored. It adds 2 to the UnlimitedLife activity whatever the count,
        // and returns null, so callers must allow a null result.
        if(itemid == 17)
        {
            UnlimitedLife unlimited = ProxyManager.activityProxy.GetActivityT<UnlimitedLife>(Activity_Type.UnlimitedLife);
            unlimited.AddUnlimited(2);
            return null;
        }
        BagItem item = GetBagItem(itemid);
        if(null == item)
        {
            item = new BagItem();
            item.itemId = itemid;
            item.count = count;
            bag.items.Add(item);

        }
        else
        {
            item.count+= count;
        }
        GameManager.GetSingleton().SendNotification("ItemGet", itemid);
        return item;
    }

    public void RemoveBagItem(int itemid, int count)
    {
        BagItem item = GetBagItem(itemid);
        if(null == item)
        {
            return;
        }
        // Asking for more than is held does nothing, with no partial removal and no notification.
        if(item.count < count)
        {
            return;
        }
        item.count -= count;
        if(item.count <= 0)
        {
            // The entry is dropped at zero, so GetBagItem returns null afterwards.
            bag.items.Remove(item);
        }
        GameManager.GetSingleton().SendNotification("ItemRemove", itemid);
        AnalyticsManager.Instance.NewDesignEvent(string.Format("ItemUse:{0}:{1}", itemid, ProxyManager.cottageProxy.cottage.current));
        // The resource event always reports an amount of 1, regardless of count.
        AnalyticsManager.Instance.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Boost", 1, "UseBoost", itemid.ToString());
    }


    public bool HasFreeLottery()
    {
        return lotteryLeft <= 0;
    }

    public void SaveData()
    {
        string data = string.Empty;
        BinarySerializeFactory.GetSerilizer().Serialize<Bag>(bag, ref data);
        PlayerPrefs.SetString(PlayerPrefDefine.BAG, data);
    }

    public void LoadData()
    {
        string data = PlayerPrefs.GetString(PlayerPrefDefine.BAG);
        Bag bag = null;
        // A first run creates empty lists and starts a full lottery countdown stamped now.
        if (string.IsNullOrEmpty(data))
        {
            bag = new Bag();
            bag.items = new List<BagItem>();
            bag.item3dUnlock = new List<int>();
            this.bag = bag;
            ResetLottery();
            this.bag.lotteryTimeStart = Utility.GetCurrentServerTime();
        }
        else
        {
            bag = BinarySerializeFactory.GetSerilizer().Deserialize<Bag>(data);
            this.bag = bag;
            // The remaining time is treasure_time*1000 minus the elapsed time. With 600 and 150000
            // elapsed this leaves 450000, and ticking resumes. A negative result clamps to zero
            // with no tick.
            lotteryLeft = ProxyManager.baseValue.treasure_time *1000 - (Utility.GetCurrentServerTime() - bag.lotteryTimeStart);
            if (lotteryLeft < 0)
            {
                lotteryLeft = 0;
            }
            else
            {
                TimeManager.Instance.PushTimeEvent(UpdateLottery);
            }


        }
    }

    /// <summary>
    /// This restarts the countdown and returns the entry at index in the treasure_item list. An
    /// index outside the list makes the List indexer throw.
    /// </summary>
    public int GenerateLottery(int index)
    {
        ResetLottery();
        bag.lotteryTimeStart = Utility.GetCurrentServerTime();
        string itemStr = ProxyManager.baseValue.treasure_item;
        List<int> resultItem = new List<int>();
        Utility.ParseIntString(itemStr, ref resultItem, ',', true);
        int result = resultItem[index];
        resultItem.Clear();
        resultItem = null;
        return result;
    }

    public int GenerateLottery()
    {
        ResetLottery();
        bag.lotteryTimeStart = Utility.GetCurrentServerTime();
        string itemStr = ProxyManager.baseValue.treasure_item;
        List<int> resultItem = new List<int>();

        Utility.ParseIntString(itemStr, ref resultItem, ',', true);
        // Random.Range with int arguments excludes the upper bound, so each parsed entry is
        // equally likely.
        int result = resultItem[Random.Range(0, resultItem.Count)];
        resultItem.Clear();
        resultItem = null;
        return result;
    }

    public void ReduceLotteryTime(long time)
    {
        // Moving the start back keeps the figure that LoadData recomputes consistent with the
        // lotteryLeft cut below.
        bag.lotteryTimeStart-=time;
        UpdateLottery(time);
    }
    public void OnLotteryTimeEnd()
    {
        TimeManager.Instance.RemoveTimeEvent(UpdateLottery);
    }

    void ResetLottery()
    {
        lotteryLeft = ProxyManager.baseValue.treasure_time*1000;
        TimeManager.Instance.PushTimeEvent(UpdateLottery);
    }


    private void UpdateLottery(long timeDelta)
    {
        // The change notification fires every tick. At zero the countdown clamps and unregisters.
        lotteryLeft -= timeDelta;
        GameManager.GetSingleton().SendNotification("LotteryTimeChange");
        if (lotteryLeft <= 0)
        {
            lotteryLeft = 0;
            OnLotteryTimeEnd();
        }
    }


    /// <summary>
    /// only except item for same type
    /// </summary>
    public BagItem GetRandomFromBag(int expectid,int expectid2 = -1)
    {
        // Indices are collected while skipping both excluded ids. Null is returned when the bag is
        // empty or holds only excluded items.
        if(bag.items.Count <= 0)
        {
            return null;
        }
        List<int> result = new List<int>();
        for(int i = 0; i < bag.items.Count; ++i)
        {
            if(bag.items[i].itemId == expectid || bag.items[i].itemId == expectid2)
            {
                continue;
            }
            result.Add(i);
        }
        if (result.Count <= 0)
        {
            return null;
        }
        return bag.items[result[Random.Range(0, result.Count)]];
    }


    public void ClearUseState()
    {
        for(int i = 0; i < bag.items.Count;++i)
        {
            bag.items[i].bIsSelected = false;
        }
    }
    public bool HasBagitemSelected()
    {
        for(int i = 0; i < bag.items.Count; ++i)
        {
            if(bag.items[i].bIsSelected)
            {
                return true;
            }
        }
        return false;
    }

    public int GetBagCount(int itemid)
    {
        BagItem bi = GetBagItem(itemid);
        // A missing item counts as 0.
        return bi != null ? bi.count : 0;
    }


    public string NetSaveData()
    {

        string data = string.Empty;
        // This uses Bag's hex stream, not the binary serializer format that SaveData writes.
        bag.ToDataSteam(ref data);
        return data;
    }

    public void RecoverFromNet(string data)
    {
        Bag bag = null;
        bag = new  Bag();
        // The whole bag is replaced; lotteryLeft and its timer are not recomputed.
        bag.ToStruct(Utility.ToHexBytes(data));

        this.bag = bag;
       
    }
}
