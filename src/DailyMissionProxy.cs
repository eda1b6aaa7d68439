/*
 * Tracks daily mission progress: game events call the Add methods, and each passes a mission type
 * and amount to dailyMission.ProcessMission, while SetRewardGet pays out claimed reward tiers.
 * startDay records which day the progress belongs to; DAY_PASS, LoadData and RecoverFromNet all
 * reset the missions once that day is no longer today. Progress is saved locally under two
 * PlayerPrefs keys and sent to the server as the hex mission data and the day, joined by a comma.
 */
using PureMVC.Patterns;
using UnityEngine;

public class DailyMissionProxy : Proxy, IDataSyncable
{
    public Data.DailyMission dailyMission;
    public int startDay;

    public DailyMissionProxy():base("DailyMissionProxy")
    {
        MessageDispatcher.AddObserver(ProcessDayPass, RSMessageType.DAY_PASS);
    }

    private void ProcessDayPass()
    {
        // Resets the missions and the stored day, then tells the daily mission UI to refresh.
        dailyMission.Reset();
        startDay = Utility.GetCurrentDay();
        GameManager.GetSingleton().SendNotification("UIDailyMission_RefreshUI");
    }

    public override void Reset()
    {
        
    }

    public void ResetMission(int missionId)
    {
        dailyMission.ResetSpecific(missionId);
    }

    public void AddPassLevel()
    {
        dailyMission.ProcessMission(MISSION_TYPE.LEVEL_FINISH, 1);
    }

    public void AddDestoryItem(int type)
    {
        // Relies on the mission types following COIN_1_DESTORY in order: type 2 maps to the value
        // two after it.
        dailyMission.ProcessMission(MISSION_TYPE.COIN_1_DESTORY + type, 1);
    }

    public void AddDestoryBomb(int type)
    {
        // Bomb events during the pre-win animations are not counted.
        if (LevelManager.Instance != null && LevelManager.Instance.gameStatus == GameState.PreWinAnimations)
        {
            return;
        }
        // With flag 16 set, every type moves down one, so 1 becomes 0 and counts as a cross bomb;
        // a type outside 0 to 3 after the shift counts for nothing.
        if(LevelManager.Instance.HasFlag(16))
        {
            type -= 1;
        }
        switch (type)
        {
            case 0:
                dailyMission.ProcessMission(MISSION_TYPE.CROSS_BOMB_USE, 1);
                break;
            case 1:
                dailyMission.ProcessMission(MISSION_TYPE.BOMB_1_USE, 1);
                break;
            case 2:
                dailyMission.ProcessMission(MISSION_TYPE.BOMB_2_USE, 1);
                break;
            case 3:
                dailyMission.ProcessMission(MISSION_TYPE.BOMB_3_USE, 1);
                break;
            default:
                break;
        }
        
    }

    public void AddUseRainbow()
    {
        dailyMission.ProcessMission(MISSION_TYPE.RAINBOW_USE, 1);
    }

    public void AddEnterLevel()
    {
        dailyMission.ProcessMission(MISSION_TYPE.LEVEL_CHALLENGE, 1);
    }

    public void AddBombByBomb()
    {
        dailyMission.ProcessMission(MISSION_TYPE.BOMB_COMBO, 1);
    }

    public void AddRemainMoves(int num)
    {
        dailyMission.ProcessMission(MISSION_TYPE.REMAIN_MOVE, num);
    }

    public void AddDoubleRainbow()
    {
        dailyMission.ProcessMission(MISSION_TYPE.DOUBLE_RAINBOW, 1);
    }

    public void AddWatchAD()
    {
        dailyMission.ProcessMission(MISSION_TYPE.WATCH_AD, 1);
    }

    public void SaveData()
    {
        string data = string.Empty;
        BinarySerializeFactory.GetSerilizer().Serialize(dailyMission, ref data);
        // The day is kept under its own key so LoadData can tell whether the saved progress is
        // from an earlier day.
        PlayerPrefs.SetString(PlayerPrefDefine.DAILYMISSIONDAY, startDay.ToString());
        PlayerPrefs.SetString(PlayerPrefDefine.DAILYMISSION, data);
    }

    public void LoadData()
    {
        string data = PlayerPrefs.GetString(PlayerPrefDefine.DAILYMISSION);
        string day = PlayerPrefs.GetString(PlayerPrefDefine.DAILYMISSIONDAY);
        Data.DailyMission dm = null;
        if (string.IsNullOrEmpty(data))
        {
            dm = new Data.DailyMission();
            dm.Reset();
            startDay = Utility.GetCurrentDay();
        }
        else
        {
            dm = BinarySerializeFactory.GetSerilizer().Deserialize<Data.DailyMission>(data);
            // A save without a day is treated as today's, so its progress is kept.
            if (string.IsNullOrEmpty(day))
            {
                startDay = Utility.GetCurrentDay();
            }
            else
            {
                startDay = int.Parse(day);
            }
            
            // Progress from an earlier day is cleared and startDay moves to today.
            if (startDay != Utility.GetCurrentDay())
            {
                dm.Reset();
                startDay = Utility.GetCurrentDay();
            }
            dm.ResetTemplateArrayIndex();
        }
        dailyMission = dm;
    }

    public bool HasGoldReward()
    {
        // rewardGet below 2 means one of the two gold tiers in SetRewardGet is still unclaimed.
        return (dailyMission.rewardGet < 2) && CanGetReward();
    }

    /// <summary>
    /// 是否有完成未领取的奖励
    /// </summary>
    /// <returns></returns>
    public bool CanGetReward()
    {
        return dailyMission.AnyMissionComplete() && !dailyMission.IsAllRewaradGet();
    }

    /// <summary>
    /// 根据基数request奖励
    /// </summary>
    public void SetRewardGet(int goldrate = 1)
    {
        var goldCount = 0;
        // Claims every tier up to the number of finished missions: tiers 1 and 2 add coins, tier 3
        // gives one bag item and later tiers add nothing. With rewardGet 0, two missions finished,
        // coins 50 and 100 and goldrate 2, goldCount is 150 and GoldChange gets -300.
        while (dailyMission.rewardGet < dailyMission.GetMissionFinish())
        {
            dailyMission.rewardGet++;
            switch (dailyMission.rewardGet)
            {
                case 1:
                    goldCount += dailyMission.rewardCoin1;
                    break;
                case 2:
                    goldCount += dailyMission.rewardCoin2;
                    break;
                case 3:
                    ProxyManager.bagProxy.AddBagItem(dailyMission.rewardID, 1);
                    break;
            }
        }
        if (goldCount > 0)
        {
            ProxyManager.playerProxy.GoldChange(-1 * goldCount * goldrate);
        }
    }

    public string NetSaveData()
    {
        string result = string.Empty;
        dailyMission.ToDataSteam(ref result);
        // The day goes after a comma; RecoverFromNet splits it off, and int.Parse throws if it is
        // not a number.
        return result + "," + startDay;
    }

    public void RecoverFromNet(string data)
    {
        string[] s = data.Split(',');
        Data.DailyMission dm = null;
        dm = new Data.DailyMission();
        dm.ToStruct(Utility.ToHexBytes(s[0]));
        startDay = int.Parse(s[1]);
        // Same earlier-day rule as in LoadData.
        if (startDay != Utility.GetCurrentDay())
        {
            dm.Reset();
            startDay = Utility.GetCurrentDay();
        }
        dm.ResetTemplateArrayIndex();
        dailyMission = dm;
    }
}
