/*
 * Tracks per-placement ad cooldowns and daily play counts, runs rewarded-ad outcomes, and saves
 * its state as a hex string. Each Ad counts its own cooldown down through TimeManager ticks.
 * AdProxy holds the list of ads, the reward step and the free-use counters. It resets these on the
 * day-pass message and serialises them with a fixed field order that both the PlayerPrefs and
 * network paths share. LoadData must run before CheckTime or GetAd, because those walk the ads
 * list without a null check.
 */
using UnityEngine;
using System.Collections.Generic;
using PureMVC.Patterns;
using Data;
using UnityEngine.SocialPlatforms;
using UNetPkg;
using LanraRel;

public class Ad
{
    public string name;
    public long cdTimeLeft;
    public long cdinterval;
    public int playLeft;
    public int playLimit;
    public long timestart;
    public Ad() { }
    /// <summary>
    /// The interval is scaled by 1000, so 180 becomes 180000, which UpdateCD counts down by each
    /// tick's timeDelta. A zero interval skips the tick registration, so the ad is available at
    /// once.
    /// </summary>
    public Ad(string _name, long _cdinterval, int _limit)
    {
        name = _name;
        cdTimeLeft = _cdinterval *1000;
        cdinterval = _cdinterval * 1000;
        playLeft = _limit;
        playLimit = _limit;
        if(cdTimeLeft > 0)
        {
            timestart = Utility.GetCurrentServerTime();
            TimeManager.Instance.PushTimeEvent(UpdateCD);
        }
       
    }

    public void UpdateCD(long timeDelta)
    {
        // The countdown clamps at zero and unregisters itself, so later ticks stop touching it.
        cdTimeLeft -= timeDelta;
        if(cdTimeLeft <= 0)
        {
            cdTimeLeft = 0;
            TimeManager.Instance.RemoveTimeEvent(UpdateCD);
        }
    }

    public void ProcessPlay()
    {
        // When this play uses the last one, no cooldown is restarted and IsAvaliable stays false
        // until Reset.
        playLeft--;
        if (playLeft > 0)
        {
            cdTimeLeft = cdinterval;
            if (cdTimeLeft > 0)
            {
                timestart = Utility.GetCurrentServerTime();
                TimeManager.Instance.PushTimeEvent(UpdateCD);
            }
        }
    }

    public bool IsAvaliable()
    {
        return cdTimeLeft <= 0 && playLeft > 0;
    }

    public void Reset()
    {
        // Only the play count is restored; any running cooldown keeps counting.
        playLeft = playLimit;
    }


    /// <summary>
    /// The field order must match ToStructReader exactly. timestart is not written, so after a load
    /// it keeps its default.
    /// </summary>
    public void ToDataSteamWriter(ref ByteStreamWriter bsw)
    {
        bsw.WriteUTF8WithLength(name);
        bsw.WriteLong(cdTimeLeft);
        bsw.WriteLong(cdinterval);
        bsw.WriteInt(playLeft);
        bsw.WriteInt(playLimit);


    }
    public void ToStructReader(ref ByteStreamReader bsr)
    {
        name = bsr.ReadUTF8WithLength(); ;
        cdTimeLeft = bsr.ReadLong();
        cdinterval = bsr.ReadLong(); 
        playLeft = bsr.ReadInt(); 
        playLimit = bsr.ReadInt();
        // The tick is re-registered only if cooldown remained when the state was saved.
        if (cdTimeLeft > 0)
        {
            TimeManager.Instance.PushTimeEvent(UpdateCD);
        }
    }

}

public class AdProxy : Proxy , IDataSyncable
{
    private List<Ad> ads;
    public int curAdStep;
    public long adTimeStart;
    public long adTimeLeft;
    public bool hasReward;
    public bool hasFreeAd;
    public int freeAdContinue;
    public int freeAdPower;
    string curAdMark;
    public bool bGoWithAd;
    public bool bContinueAd;
    /// <summary>
    /// The three observers live as long as the proxy; pause and resume are handled by empty
    /// methods.
    /// </summary>
    public AdProxy() : base("AdProxy")
    {
        MessageDispatcher.AddObserver(ProcessApplicationPause, RSMessageType.APPLICATION_PAUSE);
        MessageDispatcher.AddObserver(ProcessApplicationResume, RSMessageType.APPLICATION_RESUME);
        MessageDispatcher.AddObserver(ProcessDayPass, RSMessageType.DAY_PASS);
    }

    void ProcessDayPass()
    {
        // These defaults match the empty-save branch of LoadData. The null check below covers a
        // day pass that arrives before any ad list exists.
        freeAdContinue = 1;
        freeAdPower = 2;
        curAdStep = 0;
        GameManager.GetSingleton().SendNotification("AdCountClear", null);
        if(null == ads)
        {
            return;
        }
        for (int i = 0; i < ads.Count; ++i)
        {
            ads[i].Reset();
        }


    }

    public void  SaveData()
    {
        string data = string.Empty;
        ToDataSteam(ref data);
        PlayerPrefs.SetString(PlayerPrefDefine.ADTERTISE, data);
    }

    public void LoadData()
    {

        // Empty data means a first run, giving defaults and a fresh ad list. Otherwise the hex is
        // decoded, and ToStructReader builds the list or falls back to InitAdList, so ads is never
        // null when CheckTime runs.
        string data = PlayerPrefs.GetString(PlayerPrefDefine.ADTERTISE);
        if (string.IsNullOrEmpty(data) == true)
        {
            curAdStep = 0;
            adTimeStart = 0;
            adTimeLeft = 0;
            freeAdContinue = 1;
            freeAdPower =2;
            InitAdList(); 
        }
        else
        {
          ToStruct( Utility.ToHexBytes(data));
        }
        CheckTime();
    }

    void InitAdList()
    {
        
            // Each entry is a name, a cooldown that Ad scales by 1000, and a play limit of 999.
            // Zero-cooldown entries are playable immediately.
            ads = new List<Ad>();
            ads.Add(new Ad("MainReward", 180,999));
            ads.Add(new Ad("Continue", 60, 999));
            ads.Add(new Ad("PowerRecover", 60, 999));
            ads.Add(new Ad("RetryBoost", 60, 999));
            ads.Add(new Ad("DoublePassCoin", 0, 999));
            ads.Add(new Ad("DoubleDailyMissionCoin",0,999));
            ads.Add(new Ad("FirstBoost", 60, 999));
            ads.Add(new Ad("DoubleSign",0,999));
            ads.Add(new Ad("DoubleScenseUpgrade", 0, 999));
             ads.Add(new Ad("petUse", 7200, 999));

        
    }
    public void ProcessApplicationPause()
    {
    }

    public void ProcessApplicationResume()
    {
    }



    public void CheckTime()
    {
        // For each ad, the server time elapsed since its timestart is charged against its
        // cooldown. UpdateCD clamps the result at zero.
        for (int i = 0; i < ads.Count; i++)
        {
            long timeDelta = Utility.GetCurrentServerTime() - ads[i].timestart;
            ads[i].UpdateCD(timeDelta);
        }
    }

    public void EndAdCD()
    {
        adTimeStart = 0;
        adTimeLeft = 0;
        // Clears the shared ad timer, announces the end and stops UpdateAdCD ticks.
        GameManager.GetSingleton().SendNotification("AdCDFinish", null);
        TimeManager.Instance.RemoveTimeEvent(UpdateAdCD);
    }
    public void GetAdReward()
    {
        // ad_reward_poor is a comma list indexed by curAdStep and clamped to its last entry. With
        // "10,20,30", step 0 passes -10 and step 5 passes -30. The step then advances, so repeated
        // calls walk the list.
        string[] str = ProxyManager.baseValue.ad_reward_poor.Split(',');
        if (curAdStep >= str.Length)
        {
            ProxyManager.playerProxy.GoldChange(-1 * int.Parse(str[str.Length -1]), false);
        }
        else
        {
            ProxyManager.playerProxy.GoldChange(-1 * int.Parse(str[curAdStep]), false);  
        }

        curAdStep ++;
    }

    public void ProcessRewardADFinish()
    {
        // The branch depends on curAdMark, which ShowRewardAD sets, so ShowRewardAD must run
        // first. Marks other than the three shown only raise AdShowFinish.
        if (string.Compare(curAdMark, "MainReward") == 0)
        {

            // The reward is granted whatever the state; only the UIAdvertise panel depends on
            // being in town.
            if (StateManager.Instance.GetCurrentGAMESTATE() == GAME_STATE.GAME_STATE_TOWN)
            {
                UIPanelManager.Instance.OpenUI("UIAdvertise");
            }
            GetAdReward();
        }
        else if (string.Compare(curAdMark, "Continue") == 0)
        {
            ProxyManager.adProxy.bContinueAd = true;
            freeAdContinue--;
            // The level resumes only if a level is active and the failed screen is showing. The
            // flag and the counter change either way.
            if (LevelManager.Instance != null && UIPanelManager.Instance.IsUIOpened("UILevelFailed"))
            {
                
                LevelManager.Instance.GoOnFailed(false);
            }
        }
        else if (string.Compare(curAdMark, "PowerRecover") == 0)
        {
            ProxyManager.playerProxy.PowerChange(-1);
            UIPanelManager.Instance.CloseUI("UIPowerRecover");
        }
        GameManager.GetSingleton().SendNotification("AdShowFinish", curAdMark);
    }
    public void ShowRewardAD(string admark)
    {
        curAdMark = admark;
        AdvertiseManager.Instance.ShowRewardAd(admark);
    }

    public Ad GetAd(string admark)
    {
        // A linear search by exact name returns null for an unknown mark.
        for(int i = 0; i < ads.Count;i ++)
        {
            if(string.Compare(ads[i].name, admark) == 0)
            {
                return ads[i];
            }
        }
        return null;
    }
    void UpdateAdCD(long timeDelta)
    {
        // The change notification fires on every tick, and EndAdCD runs once the time reaches or
        // passes zero.
        adTimeLeft -= timeDelta;

        GameManager.GetSingleton().SendNotification("AdCDChange");
        if (adTimeLeft <= 0)
        {
            EndAdCD();
        }
    }

    public void ClearAd()
    {
        // freeUse on the bag proxy, which SetAdGo sets, is not cleared here.
        bGoWithAd = false;
        bContinueAd = false;
    }
    public void SetAdGo(int itemid)
    {
        bGoWithAd = true;
        ProxyManager.bagProxy.freeUse = itemid;

    }

    #region OLD_DATA
    public void ToDataSteam(ref string result)
    {
        ByteStreamWriter bsw = new ByteStreamWriter();
        ToDataSteamWriter(ref bsw);

        // The writer buffer becomes a hex string, which is the form stored in PlayerPrefs and
        // returned by NetSaveData.
        result = Utility.ToHexString(bsw.GetBuffer());

        bsw.Dispose();
    }

    public void ToStruct(byte[] data)
    {
        ByteStreamReader bsr = new ByteStreamReader(data);
        ToStructReader(ref bsr);
        bsr.Dispose();
    }
    #endregion
    public void ToDataSteamWriter(ref ByteStreamWriter bsw)
    {
        // The order is int, long, bool, long, bool, int, int, then a short ad count and each ad.
        // ToStructReader must read in this same order.
        bsw.WriteInt(curAdStep);
        bsw.WriteLong(adTimeStart);
        bsw.WriteBool(hasReward);
        bsw.WriteLong(adTimeLeft);
        bsw.WriteBool(hasFreeAd);
        bsw.WriteInt(freeAdContinue);
        bsw.WriteInt(freeAdPower);
        if (null == ads)
        {
            bsw.WriteShort((short)0);
            return;
        }
        bsw.WriteShort((short)ads.Count);
        for (int i = 0; i < ads.Count; ++i)
        {
            ads[i].ToDataSteamWriter(ref bsw);
        }
    }
    public void ToStructReader(ref ByteStreamReader bsr)
    {
        curAdStep = bsr.ReadInt();
        adTimeStart = bsr.ReadLong();
        hasReward = bsr.ReadBool();
        adTimeLeft = bsr.ReadLong();
        hasFreeAd = bsr.ReadBool();
        freeAdContinue = bsr.ReadInt();
        freeAdPower = bsr.ReadInt();
        // A count of zero, which a null list also writes, rebuilds the default list instead of
        // leaving ads empty.
        short count = bsr.ReadShort();
        if (count > 0)
        {
            ads = new List<Ad>(count);
            for (int i = 0; i < count; ++i)
            {
                Ad ad = new Ad();
                ad.ToStructReader(ref bsr);
                ads.Add(ad);
            }
        }
        else
        {
            InitAdList();
        }

    }

    #region 
    public string NetSaveData()
    {

        string data = string.Empty;
        ToDataSteam(ref data);
        return data;
    }

    public void RecoverFromNet(string data)
    {
        // This decodes the same hex format as LoadData but applies no elapsed-time adjustment
        // afterwards.
        ToStruct(Utility.ToHexBytes(data));
    }
    #endregion
}
