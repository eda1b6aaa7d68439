/*
 * Drives the daily mission panel from the state in ProxyManager.dailyMissionProxy. The constructor
 * wires the buttons, and the mediator listens for mission, gold, reward and ad notifications.
 * Claiming a reward calls the proxy's SetRewardGet, pops the newly claimed reward items and sends
 * "MissionRewardGet", which comes back here as RefreshUI(false). The double-coin path shows a
 * rewarded ad tagged "DoubleDailyMissionCoin" and acts only when an "AdShowFinish" with that same
 * mark arrives. The npc object is hidden through a play-out animation, and redraws leave the npc
 * alone while that animation runs.
 */
using PureMVC.Interfaces;
using System.Collections.Generic;
using UnityEngine;

public class UIDailyMissionMediator : BaseCommMediator<UIDailyMission>
{
    public class Notify
    {
        /// <summary>
        /// These constants are registered through AddNotifies&lt;Notify&gt;(), alongside the plain
        /// string names added after it.
        /// </summary>
        public const string Notify_RefreshUI = "UIDailyMission_RefreshUI";
        public const string Notify_RewardReady = "UIDailyMission_RewardReady";
    }
    public const string NAME = "UIDailyMissionMediator";
    /// <summary>
    /// Copy of ui.missions, used only to find a mission row by its id when "MissionChanged"
    /// arrives.
    /// </summary>
    List<UIMission> missions;

    public UIDailyMissionMediator(UIDailyMission ui)
        : base(NAME, ui)
    {
        EventDelegate.Add(ui.btn_close.onClick, new EventDelegate.Callback(OnClose));
        EventDelegate.Add(ui.btn_getReward.onClick, new EventDelegate.Callback(OnGetReward));
        EventDelegate.Add(ui.btn_ok.onClick, new EventDelegate.Callback(OnClose));
        EventDelegate.Add(ui.btn_Ad.onClick, new EventDelegate.Callback(OnAdDouble));

        // A new list is built here, so clearing it in OnRemove empties only this copy and leaves
        // ui.missions untouched.
        missions = new List<UIMission>(ui.missions);
    }

    protected override void AddNotifies()
    {
        AddNotifies<Notify>();
        AddNotify("MissionChanged");
        AddNotify("MissionProcessed");
        AddNotify("MissionComplete");
        AddNotify("GoldChange");
        AddNotify("MissionRewardGet");
        AddNotify("AdShowFinish");
        AddNotify("AdShowError");
        AddNotify("AdDispose");
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                RefreshUI();
                break;
            case "MissionChanged":
                // Finds the row whose misssionId equals the notification body, which is cast to
                // int, and reinitialises it with -1, whereas RefreshUI passes each row's index.
                missions.Find(x => { return x.misssionId == (int)notification.Body; })
                    .init(-1);
                break;
            case "MissionProcessed":
                break;
            case "MissionComplete":
                break;
            case "GoldChange":
                // A gold change updates only the claim button, not the whole panel.
                getUI.btn_getReward.gameObject.SetActive(ProxyManager.dailyMissionProxy.CanGetReward());
                break;
            case Notify.Notify_RewardReady:
                break;
            case "MissionRewardGet":
                // Passing false keeps the npc as it is, so the disappear animation started by a
                // claim is not overridden by the redraw.
                RefreshUI(false);
                break;
            case "AdShowFinish":
                ProcessAdFinish((string)notification.Body);
                break;
            case "AdShowError":
                // If the ad fails, both the ad button and the npc are hidden.
                getUI.btn_Ad.gameObject.SetActive(false);
                getUI.obj_npc.SetActive(false);
                break;
            case "AdDispose":
                RefreshUI();
                break;

        }
    }

    /// <summary>
    /// Does nothing if the npc is already inactive; otherwise it plays the out animation forward
    /// and deactivates obj_npc when the animation finishes.
    /// </summary>
    void GirlDisappear()
    {
        if (!getUI.obj_npc.activeInHierarchy)
            return;
        var target = ActiveAnimation.Play(getUI.anim_girl_out, AnimationOrTween.Direction.Forward);
        EventDelegate.Add(target.onFinished, delegate()
        {
            getUI.obj_npc.SetActive(false);
        });
    }

    /// <summary>
    /// refreshGirl decides whether the npc's visibility is recomputed. getUI.missions must have at
    /// least as many rows as the proxy has missions, because rows are initialised by index.
    /// </summary>
    void RefreshUI(bool refreshGirl = true)
    {

        for (int i = 0; i < ProxyManager.dailyMissionProxy.dailyMission.missions.Count; i++)
        {
            getUI.missions[i].init(i);
        }
        getUI.btn_getReward.gameObject.SetActive(ProxyManager.dailyMissionProxy.CanGetReward());
        // The ad button appears only when a gold reward exists and the ad is available.
        var bshowad = ProxyManager.dailyMissionProxy.HasGoldReward() && AdvertiseManager.Instance.IsAdAvailable("DoubleDailyMissionCoin", false);
        getUI.btn_Ad.gameObject.SetActive(bshowad);
        // The npc is shown when every mission is complete and all rewards are claimed, or when the
        // ad is offered. This is skipped while the out animation plays.
        if (!getUI.anim_girl_out.isPlaying && refreshGirl)
        {
            getUI.obj_npc.SetActive(( ProxyManager.dailyMissionProxy.dailyMission.AllMissionComplete() && ProxyManager.dailyMissionProxy.dailyMission.IsAllRewaradGet())
                || bshowad);
        }

        getUI.tw_dialog.gameObject.SetActive(true);
        getUI.lb_context.text = string.Empty;
        getUI.btn_ok.gameObject.SetActive(ProxyManager.dailyMissionProxy.dailyMission.AllMissionComplete() && ProxyManager.dailyMissionProxy.dailyMission.IsAllRewaradGet());
        // There are three label cases. When everything is complete and claimed, the context text
        // is set and the reward label is cleared. When rewards are claimed but missions are
        // unfinished, the reward label gets string 349. Otherwise the reward label is cleared.
        if (ProxyManager.dailyMissionProxy.dailyMission.AllMissionComplete() &&
            ProxyManager.dailyMissionProxy.dailyMission.IsAllRewaradGet())
        {
            getUI.lb_context.text = Utility.GetString(171);

            getUI.lb_getreward.text = string.Empty;
        }
        else if (
            !ProxyManager.dailyMissionProxy.dailyMission.AllMissionComplete() &&
            ProxyManager.dailyMissionProxy.dailyMission.IsAllRewaradGet())
        {
            getUI.lb_getreward.text = Utility.GetString(349);
        }
        else
        {
            getUI.lb_getreward.text = string.Empty;
        }

        for (int i = 0; i < getUI.dailyreward.Length; i++)
        {
            getUI.dailyreward[i].Refresh();
        }

        int finishnum = ProxyManager.dailyMissionProxy.dailyMission.GetMissionFinish();
        // Shows finishnum out of 3. Counts of 0, 1 and 2 map to fixed bar fractions, and 3 or more
        // fill the bar.
        getUI.lb_progress.formatText(finishnum, 3);
        if (finishnum == 0)
        {
            getUI.progress.value = 0f;
        }
        else if (finishnum == 1)
        {
            getUI.progress.value = 0.281f;
        }
        else if (finishnum == 2)
        {
            getUI.progress.value = 0.644f;
        }
        else
        {
            getUI.progress.value = 1f;
        }

        // The same npc rule is applied again when the guide is available, under the same animation
        // and refreshGirl checks.
        if (ProxyManager.guideDataProxy.GuideAvaliable && !getUI.anim_girl_out.isPlaying && refreshGirl)
        {
            getUI.obj_npc.SetActive((ProxyManager.dailyMissionProxy.dailyMission.AllMissionComplete() && ProxyManager.dailyMissionProxy.dailyMission.IsAllRewaradGet())
                || bshowad);
        }
    }

    private void OnClose()
    {
        UIPanelManager.Instance.CloseUI(getUI.GetUIName(), true);
    }

    private void OnGetReward()
    {
        // The tapped button hides the dialog, and the npc leaves only while some missions are
        // still unfinished.
        if (ProxyManager.dailyMissionProxy.CanGetReward())
        {
            getUI.tw_dialog.gameObject.SetActive(false);
            if (!ProxyManager.dailyMissionProxy.dailyMission.AllMissionComplete())
                GirlDisappear();

            // prev is read before SetRewardGet(1), so the loop pops only the slots from prev up to
            // the new rewardGet. For example, 0 becoming 1 pops dailyreward[0].
            int prev = ProxyManager.dailyMissionProxy.dailyMission.rewardGet;
            AudioManager.Instance.PlayWavByName(SoundDefine.GETREWARD, false);
            ProxyManager.dailyMissionProxy.SetRewardGet(1);
            List<UIItem> items = new List<UIItem>();
            for (int i = prev; i < ProxyManager.dailyMissionProxy.dailyMission.rewardGet; i++)
            {
                items.Add(getUI.dailyreward[i].itemreward);
            }
            UIPopCenter.Instance.CollectPopItem(items, null);
            // This broadcast comes back to this mediator as RefreshUI(false).
            GameManager.GetSingleton().SendNotification("MissionRewardGet");

            AnalyticsManager.Instance.NewDesignEvent("GetDailyMissionReward");
        }
        else
        {
            // Shown when the button is pressed with nothing to claim.
            Utility.PopConfirm("No Reward Avaliable", string.Empty, false, null, null);
        }
    }

    public override void OnRemove()
    {
        missions.Clear();
        missions = null;
    }

    private void OnNpc()
    {

    }

    private void OnAdDouble()
    {
        ProxyManager.adProxy.ShowRewardAD("DoubleDailyMissionCoin");
    }

    /// <summary>
    /// Ignores finish events for any other ad mark.
    /// </summary>
    void ProcessAdFinish(string mark)
    {
        if (string.Compare(mark, "DoubleDailyMissionCoin") != 0)
            return;

        getUI.tw_dialog.gameObject.SetActive(false);
        if (!ProxyManager.dailyMissionProxy.dailyMission.AllMissionComplete())
            GirlDisappear();
        if (ProxyManager.dailyMissionProxy.CanGetReward())
        {
            int prev = ProxyManager.dailyMissionProxy.dailyMission.rewardGet;
            // prev is again read before SetRewardGet(2). Only slots below index 2 animate, and
            // only the first new slot gets the callback. For example, if prev is 0 and rewardGet
            // becomes 2, slot 0's callback pops slots 0 and 1 and sends "MissionRewardGet" once,
            // while slot 1 animates with no callback.
            ProxyManager.dailyMissionProxy.SetRewardGet(2);

            for (int i = prev; i < ProxyManager.dailyMissionProxy.dailyMission.rewardGet; i++)
            {
                if (i < 2)
                {
                    if (i == prev)
                    {
                        getUI.dailyreward[i].ProcessGetGold(delegate()
                        {
                            List<UIItem> items = new List<UIItem>();
                            for (int k = prev; k < ProxyManager.dailyMissionProxy.dailyMission.rewardGet; k++)
                            {
                                items.Add(getUI.dailyreward[k].itemreward);
                            }
                            UIPopCenter.Instance.CollectPopItem(items, null);
                            GameManager.GetSingleton().SendNotification("MissionRewardGet");
                        });
                    }
                    else
                        getUI.dailyreward[i].ProcessGetGold(null);
                }
            }
            // Sound and analytics fire right away, without waiting for the gold animation
            // callback.
            AudioManager.Instance.PlayWavByName(SoundDefine.GETREWARD, false);
            AnalyticsManager.Instance.NewDesignEvent("GetDailyMissionReward");
        }
        else
        {
            Utility.PopConfirm("No Reward Avaliable", string.Empty, false, null, null);
        }
    }
}
