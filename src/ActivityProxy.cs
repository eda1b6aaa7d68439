/*
 * Owns every activity instance and runs them as a group: it loads and saves them, rebuilds their
 * timers through CheckActivity, and packs them into one ':'-separated cloud string. It asks the
 * server for activity status on load and on each day pass. ProcessActivityGet then starts a Gift
 * offer that fits the player's level, or moves ScoreRank into its coming or running phase.
 * Progression runs are started by level match in CheckActivityStart.
 */
using System.Collections.Generic;
using UNetPkg;
using UnityEngine;
using System;


/// <summary>
/// This is an online offer entry. ProcessActivityGet treats min and max as a level range that
/// includes min but excludes max.
/// </summary>
public class OnlineActivty
{
    public int id;
    public int min;
    public int max;

}
///channel id 20001   get activity status
public class ActivityProxy : PureMVC.Patterns.Proxy, IDataSyncable
{
    public ActivityProxy() : base("ActivityProxy")
    {
        MessageDispatcher.AddObserver(ProcessApplicationPause, RSMessageType.APPLICATION_PAUSE);
        MessageDispatcher.AddObserver(ProcessApplicationResume, RSMessageType.APPLICATION_RESUME);
        MessageDispatcher.AddObserver(ProcessDayPass, RSMessageType.DAY_PASS);
        // The order of this list is the slot order of NetSaveData and RecoverFromNet, so
        // reordering it breaks existing saves.
        mActivities = new List<BasicActivity>();
        mActivities.Add(new Gift());//礼包   
        mActivities.Add(new SevenDaySign());//七天签到
        mActivities.Add(new UnlimitedLife());//无限生命时间
        mActivities.Add(new SevenDayTask());//七天任务
        mActivities.Add(new Progression());
        mActivities.Add(new ScoreRank());//积分排行
    }
    /// <summary>
    /// ProcessActivityGet case 1 reads onlineActivities, so this must run before a server reply
    /// arrives.
    /// </summary>
    public void InitOnlineData()
    {
        onlineActivities = ProxyManager.shopTemplateProxy.GetTemplateOnline();
    }
    private List<BasicActivity> mActivities;
    private  List<OnlineActivty> onlineActivities;
    public int battleCollect;
    void ProcessDayPass()
    {
       

        GetActivityOnline();
    }

    /// <summary>
    /// This returns the first activity with that type, or null if none has it.
    /// </summary>
    public BasicActivity GetActivity(Activity_Type type)
    {

        for (int i = 0; i < mActivities.Count; i++)
        {
            if (mActivities[i].mType == type)
            {
                return mActivities[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The `as` cast returns null when the type and T disagree, as well as when no activity has
    /// that type.
    /// </summary>
    public T GetActivityT<T>(Activity_Type type)where T : BasicActivity
    {

        for (int i = 0; i < mActivities.Count; i++)
        {
            if (mActivities[i].mType == type)
            {
                return mActivities[i] as T;
            }
        }
        return null;
    }

    void UpdateActivity(long timeDelta)
    {
        for (int i = 0; i < mActivities.Count; i++)
        {
            mActivities[i].UpdateActivity(timeDelta);
        }

    }

    public void StartActivity(int aciid,bool pop = false)
    {

        GetActivityT<Gift>(Activity_Type.Gift).StartGift(aciid,pop);
    

    }

    void EndActivity( bool isBuy = false)
    {
        Gift gift = GetActivityT<Gift>(Activity_Type.Gift);
        gift.EndGift(isBuy);
    }


    void CheckActivity()
    {
        for (int i = 0; i < mActivities.Count; i++)
        {
            mActivities[i].CheckActivity();
        }
    }
    public void SaveData()
    {
        for (int i = 0; i < mActivities.Count; i++)
        {
            mActivities[i].SaveData();
        }
    }

    /// <summary>
    /// Timers are rebuilt from saved server-time stamps before the server is asked for fresh
    /// status.
    /// </summary>
    public void LoadData()
    {
        for (int i = 0; i < mActivities.Count; i++)
        {
            mActivities[i].LoadData();
        }
        CheckTime();
        GetActivityOnline();
    }
    public void ProcessApplicationPause()
    {
    }

    public void ProcessApplicationResume()
    {
       
    }

    public void CheckTime()
    {
        CheckActivity();
    }

    /// <summary>
    /// Gift cool-downs also keep activityTimeLeft above zero, so they count as available here.
    /// </summary>
    public bool ActivityAvaliable(Activity_Type actype)
    {
        return GetActivity(actype) != null && GetActivity(actype).activityTimeLeft > 0;
    }
    /// <summary>
    /// Only the first collect template whose condition equals the current level starts a run, and
    /// only when no Progression run has time left.
    /// </summary>
    public void CheckActivityStart()
    {
        if (ActivityAvaliable(Activity_Type.Progression) == true)
        {
            return;
        }
        CollectTemplateProxy collectTemplateProxy = ProxyManager.collectTemplateProxy;
        for (int i = 0; i < collectTemplateProxy.GetDataCount();++i)
        {
            
            if(collectTemplateProxy.GetTemplateByIndex(i).condition == ProxyManager.cottageProxy.Current)
            {
                UIPanelManager.Instance.OpenUI("UICollectionPop");
                ProxyManager.activityProxy.GetActivity(Activity_Type.Progression).StartActivity(collectTemplateProxy.GetTemplateByIndex(i).id);
                break;
            }
        }
      

    }
    public string NetSaveData()
    {

        string NetData = string.Empty;
        for (int i = 0; i < mActivities.Count; i++)
        {
            NetData += mActivities[i].NetSaveData();
            if (i < mActivities.Count - 1)
            {
                NetData += ":";
            }
        }
        return NetData;
    }

    /// <summary>
    /// Slot i goes to activity i, so data with fewer than one slot per activity throws. Timers are
    /// rebuilt afterwards from the restored stamps.
    /// </summary>
    public void RecoverFromNet(string data)
    {
        string[] tmp = data.Split(new char[] { ':' });
        for (int i = 0; i < mActivities.Count; i++)
        {
            mActivities[i].RecoverFromNet(tmp[i]);
        }
        CheckTime();
    }

    public void GetActivityOnline()
    {

        NetManager.Instance.SendData(0,PROTO_CODE.GET_ACTIVITY,new MsgGetActivityUp().ToByte());
    }
    /// <summary>
    /// Case 1 ignores timeleft. For cases 2 and 3 it is passed on to ScoreRank, and other type
    /// values are ignored.
    /// </summary>
    public void ProcessActivityGet(int acttype,long timeleft)
    {
        switch(acttype)
        {
            case 1:
                {
                    Gift gift = GetActivityT<Gift>(Activity_Type.Gift);
                    if (gift.HaveGift())
                    {
                        for (int i = 0; i < onlineActivities.Count; ++i)
                        {
                            // For example, with min 10 and max 20, level 15 matches and level 20
                            // does not. After one match starts a gift, StartGift turns away later
                            // matches because the Gift is no longer idle.
                            if (ProxyManager.cottageProxy.Current >= onlineActivities[i].min && ProxyManager.cottageProxy.Current < onlineActivities[i].max)
                            {
                                StartActivity(onlineActivities[i].id);
                            }
                        }
                    }
                    
                }
                break;
            case 2:
                ProxyManager.activityProxy.GetActivityT<ScoreRank>(Activity_Type.ScoreRank).SetState(RankState.CommingSoon,timeleft);
                break;
            
            case 3:
                ProxyManager.activityProxy.GetActivityT<ScoreRank>(Activity_Type.ScoreRank).SetState(RankState.Running, timeleft);
                break;
            
        }
    }

}
