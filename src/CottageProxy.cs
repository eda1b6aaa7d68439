/*
 * Keeps the player's level progress (cottage) and dungeon state, and turns battle starts and
 * finishes into progress updates, rewards, analytics events and guide outcomes. curType decides
 * whether CottageStart and CottageFinish work on the level counter or on the dungeon. LoadData
 * must run first, because almost every method reads cottage or dungeon; on a first run it creates
 * a cottage and unlocks country 1. State is saved locally through PlayerPrefs and exchanged with
 * the server as two hex parts joined by a comma. Other proxies are reached through ProxyManager,
 * and changes are announced through MessageDispatcher messages and GameManager notifications.
 */
using GameAnalyticsSDK;
using PureMVC.Patterns;
using System.Collections.Generic;
using UNetPkg;
using UnityEngine;

public class CottageProxy : Proxy, IDataSyncable
{
    public int curScense = 1;

    public int curDungeon = 1;

    public Data.Cottage cottage;

    public Data.Dungeon dungeon;

    public int randomCottage;

    private int continousQuit;

    private int contiuousFailed;

    public bool newCottagePass;

    public bool isGuideLevel;

    /// <summary>
    /// Picks the branch in CottageStart and CottageFinish; any other value makes both methods do
    /// nothing.
    /// </summary>
    public BATTLE_TYPE curType;

    public bool isFirstStart;

    public CottageProxy() : base("CottageProxy")
    {
        // The pause and resume handlers are empty, so the day rollover is the only observer with
        // an effect.
        MessageDispatcher.AddObserver(ProcessApplicationPause, RSMessageType.APPLICATION_PAUSE);
        MessageDispatcher.AddObserver(ProcessApplicationResume, RSMessageType.APPLICATION_RESUME);
        MessageDispatcher.AddObserver(ProcessDayPass, RSMessageType.DAY_PASS);
    }

    private void ProcessDayPass()
    {
        // Gives back two dungeon attempts each day; dungeon must already be set by LoadData or
        // RecoverFromNet.
        dungeon.chanceLeft = 2;
    }

    public override void Reset()
    {
    }

    public bool HasStart()
    {
        // CottageFinish stores the won level before it raises the counter, so right after a win
        // this returns false for the new current level.
        return ProxyManager.versionProxy.cottage_lastStart == Current;
    }

    public bool FirstMeet()
    {
        // cottage.prev is set by CottageStart, so this stays true until the current level is first
        // started.
        return cottage.prev != Current;
    }

    public bool FirstMeet(int level)
    {
        // True only while level is the current level and has not yet been started, e.g. level 5
        // with prev 4.
        return Current == level && cottage.prev != level;
    }

    public int Current
    {
        get
        {
            return cottage.current;
        }
        set
        {
            cottage.current = value;
        }
    }

    public void CottageStart()
    {
        if (curType == BATTLE_TYPE.COTTAGE)
        {
            // Only the first start of a level records it and sends the Start event; retries of the
            // same level skip both.
            if (cottage.current != cottage.prev)
            {
                cottage.prev = cottage.current;
                AnalyticsManager.Instance.NewProgressionEvent(GAProgressionStatus.Start, "level", cottage.current);
            }
        }
        else if (curType == BATTLE_TYPE.Dungeon)
        {
            // Each dungeon start uses one attempt; ProcessDayPass restores the count each day.
            dungeon.chanceLeft--;
        }
    }

    public void CottageFinish(bool isHardLevel)
    {
        if (curType == BATTLE_TYPE.COTTAGE)
        {
            // Set before the increment below, so it holds the level just won.
            ProxyManager.versionProxy.cottage_lastStart = ProxyManager.cottageProxy.Current;
            ProxyManager.versionProxy.ResetCottageFail();
            cottage.current++;
            // Reports current - 1, the level just finished, because the counter has already moved
            // on.
            AnalyticsManager.Instance.NewProgressionEvent(GAProgressionStatus.Complete, "level", cottage.current - 1);
            ProxyManager.playerProxy.GoldChange(-1 * LevelManager.Instance.LevelWinCoins);
            ProxyManager.playerProxy.GemChange(-1 * LevelManager.Instance.winGem);
            ProxyManager.activityProxy.GetActivityT<ScoreRank>(Activity_Type.ScoreRank).score += LevelManager.Instance.winRankScore;
            newCottagePass = true;
            // Runs after the increment, so Current already names the next level: winning level 7
            // makes Current 8 and passes GameIntroduce2.
            checkGuideFinish(true);
            string bagUnlock = ProxyManager.baseValue.bag_unlock;
            // bag_unlock is read as two integers split at its comma, e.g. "10,20" gives 10 and 20;
            // without a comma Substring throws. Because the counter was already raised, mark1 10
            // unlocks hole 1 when level 9 is won.
            int commaIndex = bagUnlock.IndexOf(",");
            int mark1 = int.Parse(bagUnlock.Substring(0, commaIndex));
            int mark2 = int.Parse(bagUnlock.Substring(commaIndex + 1));
            if (cottage.current == mark1)
            {
                ProxyManager.bagProxy.unlockHole = 1;
                ProxyManager.bagProxy.unlockPop = true;
            }
            if (cottage.current == mark2)
            {
                ProxyManager.bagProxy.unlockHole = 2;
                ProxyManager.bagProxy.unlockPop = true;
            }
            if (ProxyManager.activityProxy.ActivityAvaliable(Activity_Type.Progression))
            {
                Progression p = ProxyManager.activityProxy.GetActivityT<Progression>(Activity_Type.Progression);
                p.IncreaseProgression();
            }
            MessageDispatcher.PostMessage(RSMessageType.NEW_COTTAGE);
            NetManager.Instance.SendData(0, PROTO_CODE.SEND_RANK_SCORE, new MsgSyncSendScoreUp().ToByte());
        }
        else if (curType == BATTLE_TYPE.Dungeon)
        {
            // A dungeon win only calls DungeonPass; no counter, reward, analytics or network steps
            // run.
            ProxyManager.cottageProxy.dungeon.DungeonPass();
        }
    }

    public void checkGuideFinish(bool iswin)
    {
        // Nothing happens while guides are unavailable.
        if (ProxyManager.guideDataProxy.GuideAvaliable)
        {
            GuideDataProxy guideDataProxy = ProxyManager.guideDataProxy;
            // A win that reaches level 8 passes GameIntroduce2 whether or not a guide is running.
            if (iswin && ProxyManager.cottageProxy.Current == 8)
            {
                guideDataProxy.SetGuidePass(GuideType.GameIntroduce2);
            }
            // A running guide is judged by the result and then cleared, so it is settled once.
            if (guideDataProxy.ExecuteGuide != null)
            {
                if (iswin)
                {
                    guideDataProxy.SetGuidePass(guideDataProxy.ExecuteGuide);
                }
                else
                {
                    guideDataProxy.SetGuideFail(guideDataProxy.ExecuteGuide);
                }
                guideDataProxy.ResetExecuteGuide();
            }
            else if (!iswin)
            {
                // With no running guide, a loss on level 3 or 8 fails BattleRainbow or BattleMagic
                // if it is not yet passed; the else-if fails at most one per call.
                if (!guideDataProxy.IsGuideTypePassed(GuideType.BattleRainbow) && Current == 3)
                {
                    guideDataProxy.SetGuideFail(GuideType.BattleRainbow);
                }
                else if (!guideDataProxy.IsGuideTypePassed(GuideType.BattleMagic) && Current == 8)
                {
                    guideDataProxy.SetGuideFail(GuideType.BattleMagic);
                }
            }
        }
    }

    public void UnlockScense(int curScense)
    {
        // The parameter hides the curScense field, which this method leaves unchanged.
        cottage.NewCountry(curScense);
        UNetPkg.ScenesTemplate st = ProxyManager.scenesTemplateProxy.GetTemplateById(curScense);
        // Only the first ';'-separated entry of unlock_reward is granted.
        string[] reward = st.unlock_reward.Split(';');
        ProxyManager.playerProxy.GetReward(reward[0]);
        // unlock_level is the same value GetUnlockCost returns and CheckCountryCanUnlock checks
        // against the player's gems.
        ProxyManager.playerProxy.GemChange(st.unlock_level);
        GameManager.GetSingleton().SendNotification("CountryUnlock", curScense);
        MessageDispatcher.PostMessage(RSMessageType.SCENSE_UNLOCK);
    }

    public void SaveData()
    {
        string result = string.Empty;
        // Locally the cottage goes through the binary serializer while the dungeon uses its own
        // hex stream, so LoadData reads each back in its own way.
        BinarySerializeFactory.GetSerilizer().Serialize(cottage, ref result);
        PlayerPrefs.SetString(PlayerPrefDefine.COTTAGE, result);

        string resultDungeon = string.Empty;
        dungeon.ToDataSteam(ref resultDungeon);
        PlayerPrefs.SetString(PlayerPrefDefine.DUNGEON, resultDungeon);
    }

    public void LoadData()
    {
        string data = PlayerPrefs.GetString(PlayerPrefDefine.COTTAGE);
        Data.Cottage _cottage = null;
        // A missing save means a new player; cottage must be assigned before UnlockScense(1),
        // which adds country 1 to it and grants that country's unlock reward.
        if (string.IsNullOrEmpty(data))
        {
            _cottage = new Data.Cottage();
            cottage = _cottage;
            UnlockScense(1);
        }
        else
        {
            _cottage = BinarySerializeFactory.GetSerilizer().Deserialize<Data.Cottage>(data);
            // A deserialized cottage needs LoadData before use; RecoverFromNet does the same.
            _cottage.LoadData();
            cottage = _cottage;
        }

        string data2 = PlayerPrefs.GetString(PlayerPrefDefine.DUNGEON);
        Data.Dungeon _danjon = null;
        if (string.IsNullOrEmpty(data2))
        {
            _danjon = new Data.Dungeon();
            dungeon = _danjon;
        }
        else
        {
            // Both branches build a new Dungeon; a stored one is then filled from its hex string.
            _danjon = new Data.Dungeon();
            _danjon.ToStruct(Utility.ToHexBytes(data2));
            dungeon = _danjon;
        }
    }

    public int CheckContinousFail(int count = 1)
    {
        // Adds count to the in-memory failure streak and takes the same amount from
        // versionProxy.cottage_fail; two calls with count 1 return 1 and then 2. SaveData does not
        // write the streak.
        contiuousFailed += count;
        ProxyManager.versionProxy.cottage_fail -= count;
        return contiuousFailed;
    }

    public int GetContinusFail()
    {
        return contiuousFailed;
    }

    public void CleanContinousFail()
    {
        contiuousFailed = 0;
    }

    public bool CheckContinousQuit()
    {
        continousQuit++;
        // Returns true from the fourth call on, until CleanContinousQuit sets the count back to 0.
        return continousQuit > 3;
    }

    public void CleanContinousQuit()
    {
        continousQuit = 0;
    }


    public bool UpgradeCountry(int countryId)
    {
        UNetPkg.ScenesTemplate st = ProxyManager.scenesTemplateProxy.GetTemplateById(countryId);
        // countryId must name a country the cottage already has, because country is used without a
        // null check.
        Country country = cottage.GetCountry(countryId);
        // Gold-priced upgrades never reach the gem check; if gold is short, the method just
        // returns false. For other price types, enough gems upgrade the country, and too few show
        // a confirm popup before false is returned.
        if (country.GetUpgradeCostType() == PriceType.Gold)
        {
            if (ProxyManager.playerProxy.HasEnoughGold(country.GetUpgradeCost(), true))
            {
                ProxyManager.playerProxy.GoldChange(country.GetUpgradeCost(), true, false);
                country.Upgrade();
                return true;
            }
        }
        else if (ProxyManager.playerProxy.HasEnoughGem(country.GetUpgradeCost()))
        {
            ProxyManager.playerProxy.GemChange(country.GetUpgradeCost());
            country.Upgrade();
            return true;
        }
        else
        {
            Utility.PopConfirm(Utility.GetString(440), string.Empty);
        }

        return false;
    }

    public int GetUnlockCost(int countryId)
    {
        UNetPkg.ScenesTemplate st = ProxyManager.scenesTemplateProxy.GetTemplateById(countryId);
        // Unlock price of a country in gems, read from its scene template.
        return st.unlock_level;
    }

    private void ProcessApplicationPause()
    {
    }

    private void ProcessApplicationResume()
    {
    }


    public bool UpgradeHintAvaliable()
    {
        // True only above the configured level, e.g. with upgrade_hint_level 10, from level 11 on.
        return Current > ProxyManager.baseValue.upgrade_hint_level;
    }

    public bool CheckCountryCanUnlock(int countryId)
    {
        if (countryId < 0)
        {
            return false;
        }

        // Country 1 needs no predecessor, and any other id needs the previous country owned, e.g.
        // 3 needs 2. The gems must also cover the template's unlock_level.
        bool pass = false;
        if (countryId == 1)
        {
            pass = true;
        }
        else
        {
            pass = cottage.GetCountry(countryId - 1) != null;
        }
        UNetPkg.ScenesTemplate st = ProxyManager.scenesTemplateProxy.GetTemplateById(countryId);
        return pass && ProxyManager.playerProxy.HasEnoughGem(st.unlock_level);
    }

    public int NextScenseUnlock()
    {
        List<Country> list = cottage.GetCountries();
        // Assumes at least one country and reads the last in list order. With last id 4 and 6
        // templates this returns 5; with last id 6 it returns -1.
        Country last = list[list.Count - 1];
        if (last.countryId < ProxyManager.scenesTemplateProxy.GetDataCount())
        {
            return last.countryId + 1;
        }

        return -1;
    }

    public bool NextScenseCanUnlock()
    {
        List<Country> list = cottage.GetCountries();
        Country last = list[list.Count - 1];
        return CheckCountryCanUnlock(last.countryId + 1);
    }

    public string NetSaveData()
    {
        string result = string.Empty;
        cottage.ToDataSteam(ref result);
        string resultDungeon = string.Empty;
        dungeon.ToDataSteam(ref resultDungeon);
        // The network form is the cottage hex, a comma, then the dungeon hex; RecoverFromNet
        // splits on commas and reads the parts in the same order.
        return result + "," + resultDungeon;
    }

    public void RecoverFromNet(string data)
    {
        string[] s = data.Split(',');
        Data.Cottage _cottage = null;
        Data.Dungeon _danjon = null;
        _cottage = new Data.Cottage();
        // Both objects are replaced with new ones, and the cottage goes through LoadData just as
        // in a local load.
        _cottage.ToStruct(Utility.ToHexBytes(s[0]));
        _cottage.LoadData();
        cottage = _cottage;

        _danjon = new Data.Dungeon();
        _danjon.ToStruct(Utility.ToHexBytes(s[1]));
        dungeon = _danjon;
    }
}
