/*
 * Shows the ad reward panel. The reward count is picked from the comma-separated ad_reward_poor
 * list by the ad proxy's current step, and Go pops the reward item as collected and then closes
 * the panel.
 */
using System;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using System.Collections.Generic;

public class UIAdvertiseMediator : BaseCommMediator<UIAdvertise>
{
    public const string NAME = "UIAdvertiseMediator";

    private List<UIItem> itemrewards;

    public UIAdvertiseMediator(UIAdvertise ui):base(NAME,ui)
    {
        EventDelegate.Add(ui.btn_go.onClick, OnClickGo);
        itemrewards = new List<UIItem>();
    }

    public class Notify
    {
        public const string Notify_RefreshUI = "UIAdvertise_RefreshUI";
    }

    protected override void AddNotifies()
    {
        AddNotifies<Notify>();
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                RefreshUI();
                break;
        }
    }

    void RefreshUI()
    {
        AdProxy adproxy = ProxyManager.adProxy;
        viewUI.itemreward.mitemid = 9;
        string[] reward = ProxyManager.baseValue.ad_reward_poor.Split(',');
        string rewardcount = string.Empty;
        // Steps past the end reuse the last entry: with "50,100,200", step 1 shows "100" and step
        // 5 shows "200".
        if (adproxy.curAdStep >= reward.Length)
        {
            rewardcount = reward[reward.Length - 1];
        }
        else
        {
            rewardcount = reward[ProxyManager.adProxy.curAdStep];
        }
        viewUI.itemreward.lb_count.formatText(rewardcount);
    }

    void OnClickGo()
    {
        List<UIItem> items = new List<UIItem>();
        items.Add(viewUI.itemreward);
        UIPopCenter.Instance.CollectPopItem(items, () => {
            // Closing happens only in the collect popup's callback.
            UIPanelManager.Instance.CloseUI(viewUI.GetUIName(),true);
        });
    }
}
