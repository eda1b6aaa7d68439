/*
 * Shows a data-recovery prompt built from the saved UserInfo in PlayerPrefManager. RefreshUI fills
 * in level, gold, a gem count decoded from dataInfo, and item counts drawn as pooled UIItem rows.
 * Confirm calls StateManager.RecoverUser and cancel calls CancelSave, and both close the panel.
 */
using System.Collections.Generic;
using Data;
using UnityEngine;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System;

public class UIDataRecoverMediator : BaseCommMediator<UIDataRecover>
{
    public class Notify
    {
        public const string Notify_RefreshUI = "UIDataRecover_RefreshUI";
    }

    public const string NAME = "UIDataRecoverMediator";
    /// <summary>
    /// Pool of reward rows, reused across refreshes and grown as needed.
    /// </summary>
    List<UIItem> itemrewards;

    public UIDataRecoverMediator(UIDataRecover ui)
        : base(NAME, ui)
    {
        EventDelegate.Add(ui.btn_confirm.onClick, new EventDelegate.Callback(OnConfirm));
        EventDelegate.Add(ui.btn_cancel.onClick, new EventDelegate.Callback(OnCancel));
    }

    protected override void AddNotifies()
    {
        AddNotifies<Notify>();
        // RefreshUI needs this list to exist before it loops over it.
        itemrewards = new List<UIItem>();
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
        UserInfo info = PlayerPrefManager.Instance.info;
        getUI.lb_cottage.formatText(info.level);
        getUI.lb_gold.formatText(info.gold);
        // dataInfo is split on '&'. The text before the first comma of the second part is hex,
        // turned into bytes and loaded into Data.Player to read the gem count.
        string[] strs = info.dataInfo.Split('&');
        string data = strs[1].Split(',')[0];

        Data.Player player = new Data.Player();
        player.ToStruct(Utility.ToHexBytes(data));
        getUI.lb_gem.formatText(player.gem);
        getUI.table_info.repositionNow = true;
        
        // info.items is a comma list of counts. int.Parse throws if an entry is not a number.
        string[] str = info.items.Split(',');
        // Every pooled row is hidden first, so rows left over from a longer earlier list stay
        // hidden.
        for (int i = 0; i < itemrewards.Count; i++)
        {
            itemrewards[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < str.Length; i++)
        {
            int itemcount = int.Parse(str[i]);
            int itemtype = 0;
            // The position picks the item type: positions 0 to 4 give types 1, 2, 3, 12 and 13,
            // and any later position keeps type 0.
            switch (i)
            {
                case 0:
                    itemtype = 1;
                    break;
                case 1:
                    itemtype = 2;
                    break;
                case 2:
                    itemtype= 3;
                    break;
                case 3:
                    itemtype = 12;
                    break;
                case 4:
                    itemtype = 13;
                    break;
            }
            if (i < itemrewards.Count)
            {
                itemrewards[i].InitBagItemplate(itemtype, itemcount, true);
                itemrewards[i].gameObject.SetActive(true);
            }
            else
            {
                // New rows are cloned from obj_rewarditem under table_reward.
                UIItem newobj = UnityUtil.CreateObject<UIItem>(getUI.obj_rewarditem, getUI.table_reward.transform, true);
                newobj.gameObject.SetActive(true);
                newobj.InitBagItemplate(itemtype, itemcount, true);
                itemrewards.Add(newobj);
            }
        }
        // Asks the table to lay out the shown rows again.
        getUI.table_reward.repositionNow = true;
    }

    private void OnCancel()
    {
        PlayerPrefManager.Instance.CancelSave();
        UIPanelManager.Instance.CloseUI(getUI.GetUIName(), true);
    }

    private void OnConfirm()
    {
        StateManager.Instance.RecoverUser();
        UIPanelManager.Instance.CloseUI(getUI.GetUIName(), true);
    }
}
