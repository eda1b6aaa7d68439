/*
 * Defines the timed in-game activities that ActivityProxy owns: a shared base with virtual hooks,
 * a Gift offer state machine, a collection Progression with threshold rewards, and a ScoreRank
 * phase tracker. Each activity keeps its remaining time in activityTimeLeft, in milliseconds, and
 * TimeManager ticks it down through a registered UpdateActivity callback. After a load, Gift and
 * Progression CheckActivity recompute that time from server time and register the tick again. Gift
 * saves to PlayerPrefs as separate strings, while Progression and ScoreRank write one hex-encoded
 * binary record. Each pair of NetSaveData and RecoverFromNet must read fields back in the order
 * they write them.
 */
using System;
using System.Collections.Generic;
using UNetPkg;
using LanraRel;
using System.Text;

/// <summary>
/// ActivityProxy finds activities by comparing against this value, so each activity sets a distinct
/// member in its constructor.
/// </summary>
public enum Activity_Type
{
    Gift,
    SevenDaySign,
    UnlimitedLife,
    SevenDayTask,
    Progression,
    ScoreRank,
}

/// <summary>
/// Every hook here is a no-op or a plain notification, so a subclass overrides only what it needs.
/// activityTimeLeft is in milliseconds, because subclasses fill it as minutes * 60 * 1000.
/// </summary>
public class BasicActivity
{
    public Activity_Type mType;
    public long activityTimeLeft;
    public virtual void Start() {

    }
    public virtual void CheckActivity() {
    }
    public String startNotify = "ActivityStart";
    public String endNotify = "ActivityEnd";
    public virtual void ResetDayPass() {

    }
    public virtual void SaveData() {

     }
    public virtual void LoadData() { }
    public virtual void UpdateActivity(long timeDelta) {

    }
    /// <summary>
    /// The id is ignored here. mType is sent as the payload, so one listener can tell which
    /// activity started.
    /// </summary>
    public virtual void StartActivity(int actid) {
        GameManager.GetSingleton().SendNotification(startNotify, mType);
    }
    /// <summary>
    /// Zeroing the time makes ActivityProxy.ActivityAvaliable report this activity as inactive.
    /// </summary>
    public virtual void EndActivity()
    {
        GameManager.GetSingleton().SendNotification(endNotify, mType);
        activityTimeLeft = 0;
    }

    /// <summary>
    /// The empty default still takes one slot in ActivityProxy's ':'-joined save, which keeps later
    /// activities at their indexes.
    /// </summary>
    public virtual string NetSaveData()
    {
        return string.Empty;
    }

    public virtual void RecoverFromNet(string data)
    {

    }
}

/// <summary>
/// currentActivity holds the state. -1 means idle, a value of 0 or more means a running offer with
/// that shop id, and -99, -98 and -97 are cool-downs after the first, second and poor offers.
/// </summary>
public class Gift : BasicActivity
{
    public long giftTimeStart;

    public int currentActivity;

    public int gift2Level;

    public int gift3Level;

    public int currentActivityTime;

    public Gift()
    {
        mType = Activity_Type.Gift;
    }

    /// <summary>
    /// This is the TimeManager tick. When the time runs out, EndGift moves to the next state
    /// instead of simply stopping.
    /// </summary>
    public override void UpdateActivity(long timeDelta)
    {
        activityTimeLeft -= timeDelta;
        GameManager.GetSingleton().SendNotification("GiftTimeChange");
        if (activityTimeLeft <= 0)
        {
            EndGift();
        }
    }

    /// <summary>
    /// This advances the state machine one step. Running first and second offers move to their
    /// cool-down with a fresh timer, and cool-downs return to idle. Buying only changes the
    /// cool-down length, or for the poor offer skips the cool-down.
    /// </summary>
    public void EndGift(bool isBuy = false)
    {
        if (currentActivity == ConstDefine.FirstActivity)
        {
            currentActivity = -99;
            giftTimeStart = Utility.GetCurrentServerTime();
            if (isBuy)
            {
                // The wait is stored twice: in milliseconds for the tick, and in minutes for
                // CheckActivity's elapsed-time test. For example, 30 minutes gives 1,800,000 ms.
                activityTimeLeft = ConstDefine.BUY_WAIT * 60 * 1000;
                currentActivityTime = ConstDefine.BUY_WAIT;
            }
            else
            {
                activityTimeLeft = ConstDefine.NOT_BUY_WAIT * 60 * 1000;
                currentActivityTime = ConstDefine.NOT_BUY_WAIT;
            }
        }
        else if (currentActivity == -99)
        {
            // gift2Level is set one past the current level only when the player is at or above
            // SECOND_GIFT. Otherwise it keeps its value.
            if (ProxyManager.cottageProxy.Current >= ConstDefine.SECOND_GIFT)
            {
                gift2Level = ProxyManager.cottageProxy.Current + 1;
            }
            else
            {
            }
            // activityTimeLeft and the tick registration are left untouched here.
            currentActivity = -1;

        }
        else if (currentActivity == ConstDefine.SecondActiviy)
        {
            currentActivity = -98;
            giftTimeStart = Utility.GetCurrentServerTime();
            if (isBuy)
            {
                activityTimeLeft = ConstDefine.BUY_WAIT * 60 * 1000;
                currentActivityTime = ConstDefine.BUY_WAIT;
            }
            else
            {
                activityTimeLeft = ConstDefine.NOT_BUY_WAIT * 60 * 1000;
                currentActivityTime = ConstDefine.NOT_BUY_WAIT;
            }
        }
        else if (currentActivity == -98)
        {
            if (ProxyManager.cottageProxy.Current >= ConstDefine.THIRD_GIFT)
            {
                gift3Level = ProxyManager.cottageProxy.Current + 1;
            }
            else
            {
            }
            currentActivity = -1;
        }
        else if (currentActivity == ConstDefine.PoorActivity)
        {
            giftTimeStart = Utility.GetCurrentServerTime();
            if (isBuy)
            {
                currentActivity = -1;
                activityTimeLeft = 0;
            }
            else
            {
                currentActivity = -97;
                activityTimeLeft = ConstDefine.NOT_BUY_WAIT * 60 * 1000;
                currentActivityTime = ConstDefine.NOT_BUY_WAIT;
            }
        }
        else
        {
            // This covers -97, ThirdActivity and any other id. Only this branch removes the tick.
            currentActivity = -1;
            activityTimeLeft = 0;
			TimeManager.Instance.RemoveTimeEvent(UpdateActivity);
        }
        
        GameManager.GetSingleton().SendNotification("GiftEnd", isBuy);
    }

    /// <summary>
    /// This does nothing unless the activity is idle (-1). Each call from the proxy therefore
    /// starts at most one offer, and a running offer or cool-down blocks new ones.
    /// </summary>
    public void StartGift(int aciid, bool pop = false)
    {
        if (currentActivity != -1
            || currentActivity == aciid)
        {
            return;
        }

        // The start time is stored so that CheckActivity can rebuild the remaining time after a
        // restart.
        currentActivity = aciid;
        giftTimeStart = Utility.GetCurrentServerTime();
        if (aciid == ConstDefine.PoorActivity)
        {
            activityTimeLeft = ConstDefine.POOR_LAST * 60 * 1000;
            currentActivityTime = ConstDefine.POOR_LAST;
        }
        else
        {
            activityTimeLeft = ConstDefine.ACTIVITY_LAST * 60 * 1000;
            currentActivityTime = ConstDefine.ACTIVITY_LAST;
        }
        TimeManager.Instance.PushTimeEvent(UpdateActivity);

        GameManager.GetSingleton().SendNotification("GiftStart");
        GameManager.GetSingleton().SendNotification("GiftTimeChange");

        // Setting a level to -1 counts toward HaveGift, which needs both gift2Level and gift3Level
        // at -1.
        if (aciid == ConstDefine.SecondActiviy)
        {
            gift2Level = -1;
        }
        else if (aciid == ConstDefine.ThirdActivity)
        {
            gift3Level = -1;
        }

        //pop
        if (pop)
            UIPanelManager.Instance.OpenUI("UIActivity");
    }

    /// <summary>
    /// This runs after loading. It measures the time since giftTimeStart against
    /// currentActivityTime in minutes. For example, a start at 1,000,000, 30 minutes, and now
    /// 2,000,000 leaves 2,800,000 - 2,000,000 = 800,000 ms.
    /// </summary>
    public override void CheckActivity()
    {
        if (currentActivity >= 0
            || currentActivity == -99
            || currentActivity == -98
            || currentActivity == -97)
        {
            var timepassed = Utility.GetCurrentServerTime() - giftTimeStart;
            if (timepassed >= (currentActivityTime * 60 * 1000))
            {
                // An expired state advances only one step, and a new cool-down timer starts from
                // now rather than from the old deadline.
                EndGift(false);
                // Only a cool-down state, which is below -1, needs the tick again. An idle result
                // has nothing to count down.
                if (currentActivity < -1)
                {
                    TimeManager.Instance.PushTimeEvent(UpdateActivity);
                }
                return;
            }
            else
            {
                activityTimeLeft = (giftTimeStart + currentActivityTime * 60 * 1000 - Utility.GetCurrentServerTime());
                TimeManager.Instance.PushTimeEvent(UpdateActivity);
            }
        }
    }

    /// <summary>
    /// Keys that are missing load defaults: idle, no start time, and the SECOND_GIFT and THIRD_GIFT
    /// levels. A stored string that is not a number makes Parse throw.
    /// </summary>
    public override void  LoadData()
    {
        string cur = UnityEngine.PlayerPrefs.GetString(PlayerPrefDefine.CURACTIVITY);
        if (string.IsNullOrEmpty(cur))
        {
            currentActivity = -1;
        }
        else
        {
            currentActivity = int.Parse(cur);
        }

        string timestart = UnityEngine.PlayerPrefs.GetString(PlayerPrefDefine.ACTIVITYTIMESTART);

        if (string.IsNullOrEmpty(timestart))
        {
            giftTimeStart = 0;
        }
        else
        {
            giftTimeStart = long.Parse(timestart);
        }

        string curtime = UnityEngine.PlayerPrefs.GetString(PlayerPrefDefine.ACTIVITYTIME);
        if (string.IsNullOrEmpty(curtime))
        {
            currentActivityTime = 0;
        }
        else
        {
            currentActivityTime = int.Parse(curtime);
        }

        string gift2str = UnityEngine.PlayerPrefs.GetString(PlayerPrefDefine.GIFT2LEVEL);
        if (string.IsNullOrEmpty(gift2str))
        {
            gift2Level = ConstDefine.SECOND_GIFT;
        }
        else
        {
            gift2Level = int.Parse(gift2str);
        }

        string gift3str = UnityEngine.PlayerPrefs.GetString(PlayerPrefDefine.GIFT3LEVEL);
        if (string.IsNullOrEmpty(gift3str))
        {
            gift3Level = ConstDefine.THIRD_GIFT;
        }
        else
        {
            gift3Level = int.Parse(gift3str);
        }

    }

    public override void SaveData()
    {
        UnityEngine.PlayerPrefs.SetString(PlayerPrefDefine.CURACTIVITY, currentActivity.ToString());
        UnityEngine.PlayerPrefs.SetString(PlayerPrefDefine.ACTIVITYTIMESTART, giftTimeStart + "");

        UnityEngine.PlayerPrefs.SetString(PlayerPrefDefine.GIFT2LEVEL, gift2Level + "");
        UnityEngine.PlayerPrefs.SetString(PlayerPrefDefine.GIFT3LEVEL, gift3Level + "");

        UnityEngine.PlayerPrefs.SetString(PlayerPrefDefine.ACTIVITYTIME, currentActivityTime.ToString());

    }

    /// <summary>
    /// This is true only while an offer runs, not during a cool-down, even though cool-downs also
    /// count activityTimeLeft.
    /// </summary>
    public bool ActivityAvaliable()
    {
        return currentActivity>=0;
    }

    /// <summary>
    /// An actid of 0 or below, such as the default -1, skips the match check and settles whatever
    /// offer is current. The price is taken from the shop template's coin as a negative gold change
    /// before its pack is granted.
    /// </summary>
    public void FinishActivity(int actid = -1)
    {
        int cur = currentActivity;
        if (actid > 0
            && actid != cur)
        {
            UnityEngine.Debug.Log("activity not match");
            return;
        }
        var template = ProxyManager.shopTemplateProxy.GetTemplateById(cur);
        ProxyManager.playerProxy.GoldChange(template.coin*-1);
        ProxyManager.playerProxy.GetReward(template.pack);
        EndGift(true);
    }

    public override string NetSaveData()
    {
        // The five fields are comma-joined in a fixed order. They contain no ':', so they fit one
        // slot of the proxy's ':'-joined save.
        return string.Format("{0},{1},{2},{3},{4}", currentActivity, giftTimeStart, currentActivityTime, gift2Level,gift3Level);
    }
    public override void RecoverFromNet(string data)
    {
        // Fields are read by position in the NetSaveData order, so fewer than five comma parts
        // throws an index error.
        string[] ay = data.Split(',');
        currentActivity = int.Parse(ay[0]);
        giftTimeStart = long.Parse(ay[1]);
        currentActivityTime = int.Parse(ay[2]);
        gift2Level = int.Parse(ay[3]);
        gift3Level = int.Parse(ay[4]);
    }

    /// <summary>
    /// The proxy calls this before starting an online offer. It needs the activity idle, both gift
    /// levels at -1, and the level strictly above FIRST_GIFT.
    /// </summary>
    public bool HaveGift()
    {
        return currentActivity == -1
            && gift2Level == -1
            && gift3Level == -1 && ProxyManager.cottageProxy.Current > ConstDefine.FIRST_GIFT;
    }
}

/// <summary>
/// This is a collection goal. The template's content lists ascending thresholds, and its
/// ';'-separated reward string has one reward per threshold at the same index. curRewardGet counts
/// the rewards granted.
/// </summary>
public class Progression : BasicActivity
{
    public int curFinish;
    public int curProgressionId;
    public long curTimeStart;
    public int curRewardGet;
    public int maxtarget;

    public List<string> rewardToGet;
   
    public Progression()
    {
        mType = Activity_Type.Progression;
        startNotify = "ProgressionTimeStart";
        endNotify = "ProgressionTimeEnd";
        rewardToGet = new List<string>() ;
    }

    public void GetReward(string rewardstr)
    {
        ProxyManager.playerProxy.GetReward(rewardstr);
        curRewardGet++;
    }
    /// <summary>
    /// The time is set before base.StartActivity sends ProgressionTimeStart. The last content
    /// threshold becomes maxtarget, so an empty content list would throw.
    /// </summary>
    public override void StartActivity(int accid)
    {
        var template = ProxyManager.collectTemplateProxy.GetTemplateById(accid);
        activityTimeLeft = (template.lastTime) * 60 * 1000;
        base.StartActivity(accid);

        curProgressionId = accid;
        curFinish = 0;
        curRewardGet = 0;
        curTimeStart = Utility.GetCurrentServerTime();
        UNetPkg.CollectTemplate template2 = ProxyManager.collectTemplateProxy.GetTemplateById(accid);
        List<int> content = new List<int>();
        Utility.ParseIntString(template2.content, ref content, ',', true);
        maxtarget = content[content.Count - 1];
        TimeManager.Instance.PushTimeEvent(UpdateActivity);
    }

    /// <summary>
    /// First it counts the thresholds already reached. Then it adds battleCollect and grants each
    /// threshold crossed by this step. For example, content 10,20,30, curFinish 15 and
    /// battleCollect 10 give contentidx 1 and curFinish 25, so only reward index 1 is granted.
    /// </summary>
    public void IncreaseProgression()
    {
        rewardToGet.Clear();
        var template = ProxyManager.collectTemplateProxy.GetTemplateById(curProgressionId);
        string[] rewards = template.reward.Split(';');
        List<int> content = new List<int>();
        Utility.ParseIntString(template.content,ref content,',',true);
        
        int contentidx = 0;
        for (int i = 0; i < content.Count; i++)
        {
            if (curFinish >= content[i])
            {
                contentidx++;
            }
        }

        curFinish += ProxyManager.activityProxy.battleCollect;

        // The loop walks downward, so rewardToGet lists the newly reached rewards from the highest
        // threshold to the lowest.
        for (int i = content.Count-1; i >= contentidx; --i)
        {
            if (curFinish >= content[i])
            {
                GetReward(rewards[i]);
                rewardToGet.Add(rewards[i]);
            }
        }
    }

    public bool HasNewReward()
    {
        return rewardToGet.Count > 0;
    }

    /// <summary>
    /// The pending rewards are joined with ',' for the reward panel. The list is cleared
    /// afterwards, so HasNewReward turns false.
    /// </summary>
    public void ShowNewReward()
    {
        string allrewards = string.Empty;
        for (int i = 0; i < rewardToGet.Count; i++)
        {
            allrewards += rewardToGet[i];
            if (i < rewardToGet.Count - 1)
            {
                allrewards += ",";
            }
        }

        var activity = ProxyManager.activityProxy.GetActivityT<Progression>(Activity_Type.Progression);
        UNetPkg.CollectTemplate template = ProxyManager.collectTemplateProxy.GetTemplateById(activity.curProgressionId);
        string[] rewards = template.reward.Split(';');
        UIPanelManager.Instance.OpenUI("UIRewardGet");
        GameManager.GetSingleton().SendNotification("UIRewardGet_RefreshUI",allrewards);
        GameManager.GetSingleton().SendNotification("UIRewardGet_SetRewardType");
        rewardToGet.Clear();
    }

    /// <summary>
    /// A curTimeStart of 0 means no run is active, because EndActivity and an empty load both set
    /// it to 0.
    /// </summary>
    public override void CheckActivity()
    {
        if (curTimeStart == 0)
        {
            return;
        }

        var template = ProxyManager.collectTemplateProxy.GetTemplateById(curProgressionId);
        long timepassed = Utility.GetCurrentServerTime() - curTimeStart;
        long duration = template.lastTime*60*1000;
        activityTimeLeft = duration - timepassed;

        if (activityTimeLeft > 0)
        {
            // When three or more rewards have been claimed, the run ends early even if time
            // remains.
            if (curRewardGet >= 3)
            {
                EndActivity();
            }
            else
            {
                TimeManager.Instance.PushTimeEvent(UpdateActivity);
            }
        }
        else
        {
            EndActivity();
        }
    }

    public override void  SaveData()
    {
        string resultstr = string.Empty;
        ToDataSteam(ref resultstr);
        UnityEngine.PlayerPrefs.SetString(PlayerPrefDefine.PROGRESSION, resultstr);
    }

    /// <summary>
    /// Empty data resets the counters. maxtarget keeps its value until the next StartActivity.
    /// </summary>
    public override void  LoadData()
    {
        var datastr = UnityEngine.PlayerPrefs.GetString(PlayerPrefDefine.PROGRESSION);
        if (string.IsNullOrEmpty(datastr))
        {
            this.curFinish = 0;
            this.curProgressionId =0;
            this.curTimeStart = 0;
            this.curRewardGet = 0;
            return;
        }
        ToStruct(Utility.ToHexBytes(datastr)); 
    }
    
    /// <summary>
    /// The tick is removed only after EndActivity, so it keeps firing until the time runs out.
    /// </summary>
    public override void UpdateActivity(long timeDelta)
    {
        activityTimeLeft -=timeDelta;
        GameManager.GetSingleton().SendNotification("ProgressionTimeChange");
        if (activityTimeLeft <= 0)
        {
            EndActivity();
            TimeManager.Instance.RemoveTimeEvent(UpdateActivity);
        }
    }
    
    /// <summary>
    /// curTimeStart is cleared so that CheckActivity skips this activity until the next
    /// StartActivity.
    /// </summary>
    public override void EndActivity()
    {
        curRewardGet = 0;
        curTimeStart = 0;
        base.EndActivity();
    }

    /// <summary>
    /// The binary record becomes a hex string because PlayerPrefs and the net save store text.
    /// </summary>
    public void ToDataSteam(ref string result)
    {
        ByteStreamWriter bsw = new ByteStreamWriter();
        ToDataSteamWriter(ref bsw);
        result = Utility.ToHexString(bsw.GetBuffer());
        bsw.Dispose();
    }
    
    public void ToStruct(byte[] data)
    {
        ByteStreamReader bsr = new ByteStreamReader(data);
        ToStructReader(ref bsr);
        bsr.Dispose();
    }

    /// <summary>
    /// The layout is int, int, long, int, int. ToStructReader must read the same sequence.
    /// </summary>
    public void ToDataSteamWriter(ref ByteStreamWriter bsw)
    {
        bsw.WriteInt(curFinish);
        bsw.WriteInt(curProgressionId);
        bsw.WriteLong(curTimeStart);
        bsw.WriteInt(curRewardGet);
        bsw.WriteInt(maxtarget);
    }

    public void ToStructReader(ref ByteStreamReader bsr)
    {
        curFinish = bsr.ReadInt();
        curProgressionId = bsr.ReadInt();
        curTimeStart = bsr.ReadLong();
        curRewardGet = bsr.ReadInt();
        maxtarget = bsr.ReadInt();
    }

    public override string NetSaveData()
    {
        string result = string.Empty;
        ToDataSteam(ref result);
        return result;
    }

    public override void RecoverFromNet(string data)
    {
        ToStruct(Utility.ToHexBytes(data));
    }
}

/// <summary>
/// This tracks the player's rank-event phase. EndState steps through CommingSoon, Running, End and
/// Unavaliable, and the server can jump straight to the first two through SetState.
/// </summary>
public class ScoreRank : BasicActivity
{
    private List<RankPlayer> list;
    public int rank;
    public int score;
    public bool rewardGet;
    public RankState state;
    public string reward;
    public bool needUpdateRank;
    public bool hasJoin;

    public ScoreRank()
    {
        list = new List<RankPlayer>();
        mType = Activity_Type.ScoreRank;
        // The DAY_PASS observer is registered once per instance, and ProcessDayPass currently does
        // nothing.
        MessageDispatcher.AddObserver(ProcessDayPass, RSMessageType.DAY_PASS);
    }

    void ProcessDayPass()
    {
    }

    public override void Start()
    {
    }

    public bool HasState(RankState _state)
    {
        return state == _state;
    }

    /// <summary>
    /// timeleft is stored only for CommingSoon and Running, and only CommingSoon registers the
    /// tick. When EndState reaches Running, the default of -1 is stored. End and Unavaliable clear
    /// hasJoin and set rewardGet opposite ways.
    /// </summary>
    public void SetState(RankState _state,long timeleft = -1)
    {
        state = _state;
        switch (state)
        {
            case RankState.CommingSoon:
                        rewardGet = false;
                        activityTimeLeft = (timeleft);
                        TimeManager.Instance.PushTimeEvent(UpdateActivity);
                break;
            case RankState.Running:
                activityTimeLeft = (timeleft);
                        rewardGet = false;
                break;
            case RankState.End:
                hasJoin = false;
                        rewardGet = false;
                        break;
            case RankState.Unavaliable:
                hasJoin = false;
                        rewardGet = true;
                break;
        }
        GameManager.GetSingleton().SendNotification("RankStateChange", (int)state);
    }

    /// <summary>
    /// Unavaliable has no case, so calling this there changes nothing and sends no notification.
    /// </summary>
    public void EndState()
    {
        switch (state)
        {
            case RankState.CommingSoon:
                SetState(RankState.Running);
                break;
            case RankState.Running:
                SetState(RankState.End);
                break;
            case RankState.End:
                SetState(RankState.Unavaliable);
                break;
        }
    }

    public override void CheckActivity()
    {
        if (activityTimeLeft > 0)
        {
            TimeManager.Instance.PushTimeEvent(UpdateActivity);
        }
        else
        {
            activityTimeLeft = 0;
            EndState();
			TimeManager.Instance.RemoveTimeEvent(UpdateActivity);
        }
    }

    /// <summary>
    /// EndState never enters CommingSoon, the only state that registers the tick. Removing the tick
    /// afterwards therefore cannot cancel a registration made during EndState.
    /// </summary>
    public override void UpdateActivity(long timeDelta)
    {
        activityTimeLeft -= timeDelta;
        GameManager.GetSingleton().SendNotification("RankTimeChange");
        if (activityTimeLeft <= 0)
        {
            activityTimeLeft = 0;
            EndState();
			TimeManager.Instance.RemoveTimeEvent(UpdateActivity);
        }
    }

    public override void SaveData()
    {
        string resultstr = string.Empty;
        ToDataSteam(ref resultstr);
        UnityEngine.PlayerPrefs.SetString(PlayerPrefDefine.SCORERANK, resultstr);
    }

    /// <summary>
    /// With no saved data, the fields keep their current values, which after construction are the
    /// defaults.
    /// </summary>
    public override void LoadData()
    {
        var datastr = UnityEngine.PlayerPrefs.GetString(PlayerPrefDefine.SCORERANK);
        if (string.IsNullOrEmpty(datastr))
        {
            return;
        }
        ToStruct(Utility.ToHexBytes(datastr)); 
    }

    public void ToDataSteam(ref string result)
    {
        ByteStreamWriter bsw = new ByteStreamWriter();
        ToDataSteamWriter(ref bsw);
        result = Utility.ToHexString(bsw.GetBuffer());
        bsw.Dispose();
    }

    public void ToStruct(byte[] data)
    {
        ByteStreamReader bsr = new ByteStreamReader(data);
        ToStructReader(ref bsr);
        bsr.Dispose();
    }

    /// <summary>
    /// The list, the reward string and activityTimeLeft are not part of this record. Only these six
    /// fields round-trip, in this order.
    /// </summary>
    public void ToDataSteamWriter(ref ByteStreamWriter bsw)
    {
        bsw.WriteInt(rank);
        bsw.WriteInt(score);
        bsw.WriteBool(rewardGet);
        bsw.WriteInt((int)state);
        bsw.WriteBool(needUpdateRank);
        bsw.WriteBool(hasJoin);
    }

    public void ToStructReader(ref ByteStreamReader bsr)
    {
        rank = bsr.ReadInt();
        score = bsr.ReadInt();
        rewardGet = bsr.ReadBool();
        state = (RankState)bsr.ReadInt();
        needUpdateRank = bsr.ReadBool();
        hasJoin = bsr.ReadBool();
    }
    
    public override string NetSaveData()
    {
        string result = string.Empty;
        ToDataSteam(ref result);
        return result;
    }
    
    public override void RecoverFromNet(string data)
    {
        ToStruct(Utility.ToHexBytes(data));
    }

    /// <summary>
    /// The rank list is replaced, not appended to. A null array throws.
    /// </summary>
    public void SetRank(RankPlayer[] pArray)
    {
        list.Clear();
        for(int i=0;i<pArray.Length;i++)
        {
            list.Add(pArray[i]);
        }
        UnityEngine.Debug.Log("rank list contains "+list.Count);
    }

    /// <summary>
    /// Moving to Unavaliable sets rewardGet to true, which marks the reward as taken.
    /// </summary>
    public void GetReward()
    {
        ProxyManager.playerProxy.GetReward(reward, true);
        SetState(RankState.Unavaliable);
    }

    /// <summary>
    /// This returns the stored list itself, so a caller that changes it changes this activity's
    /// ranking.
    /// </summary>
    public List<RankPlayer> GetRankList()
    {
        return list;
    }
}
