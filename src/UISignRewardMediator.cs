/*
 * Drives the seven-day sign-in reward panel from the SevenDaySign activity. RefreshUI refreshes
 * each reward slot and shows the description when a sign reward can be collected. It then moves a
 * single can-get marker onto the first collectable slot, using a separate marker for the last
 * slot. Preview notifications show or hide a popup listing one day's rewards next to the tapped
 * slot. A collect notification either refreshes the panel or closes it once lastSignReward reaches
 * 6, and closing also advances the sign-reward guide while that guide is running.
 */
using System;
using System.Collections.Generic;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using UnityEngine;
using UNet;
using UNetPkg;

public class UISignRewardMediator : BaseCommMediator<UISignReward>
{
    public new const string NAME = "UISignRewardMediator";

    /// <summary>
    /// Preview row pool, reused by index across previews.
    /// </summary>
    public List<UIItem> itemrewards;

    public UISignRewardMediator(UISignReward ui)
        : base(NAME, ui)
    {
        EventDelegate.Add(ui.btn_close.onClick, OnClose);

        itemrewards = new List<UIItem>();
    }

    protected override void AddNotifies()
    {
        AddNotifies<global::UISignRewardMediator.Notify>();

        AddNotify("SignRewardGet");
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                RefreshUI();
                break;
            case "SignRewardGet":
                // At 6 or above the panel closes without a redraw; below that, RefreshUI moves the
                // markers to the next collectable slot.
                if (ProxyManager.activityProxy.GetActivityT<SevenDaySign>(Activity_Type.SevenDaySign).lastSignReward >= 6)
                {
                    UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
                }
                else
                {
                    RefreshUI();
                }
                break;
            case Notify.Notify_HidePreview:
                getUI.trans_preview.gameObject.SetActive(false);
                break;
            case Notify.Notify_ShowPreview:
                UISignRewardItem item = (UISignRewardItem)notification.Body;
                getUI.trans_preview.gameObject.SetActive(true);
                // Body is the tapped slot; its day selects the reward string, and the popup is
                // then moved to the slot's trans_pop position.
                ShowPreivew(ProxyManager.activityProxy.GetActivityT<SevenDaySign>(Activity_Type.SevenDaySign).GetCurSignReward(item.day));

                getUI.trans_preview.position = item.trans_pop.position;
                break;
            case Notify.Notify_RewardCanget:
                // Only the first collectable slot gets the effect; it is reparented there with
                // zero local position and unit scale so it sits on the slot.
                for (int i = 0; i < getUI.list_Reward.Count; i++)
                {
                    if (getUI.list_Reward[i].canGet)
                    {
                        getUI.obj_effect.SetActive(true);
                        getUI.obj_effect.transform.SetParent(getUI.list_Reward[i].trans_get);
                        getUI.obj_effect.transform.localPosition = Vector3.zero;
                        getUI.obj_effect.transform.localScale = Vector3.one;
                        break;
                    }
                }
                break;
        }
    }


    void RefreshUI()
    {
        // Markers are hidden first, so none stays visible if no slot can be collected.
        getUI.obj_effect.SetActive(false);
        getUI.obj_canget.SetActive(false);
        getUI.obj_canget7.SetActive(false);
        for (int i = 0; i < getUI.list_Reward.Count; i++)
        {
            getUI.list_Reward[i].Refresh();
        }
        SevenDaySign sei = ProxyManager.activityProxy.GetActivityT<SevenDaySign>(Activity_Type.SevenDaySign);
        int index = sei.lastSignReward;
        if (sei.HasSignRewardGet())
        {
            getUI.lb_desc.enabled = true;
            // The text gets lastSignReward + 1 and + 2; e.g. 2 gives 3 and 4.
            getUI.lb_desc.formatText(index + 1, index + 2);
        }
        else
        {
            getUI.lb_desc.enabled = false;
        }


        for (int i = 0; i < getUI.list_Reward.Count; i++)
        {
            if (getUI.list_Reward[i].canGet)
            {
                // The last slot uses obj_canget7 and the others use obj_canget; both are
                // reparented with zeroed local position and unit scale.
                if (i == getUI.list_Reward.Count - 1)
                {
                    getUI.obj_canget7.SetActive(true);
                    getUI.obj_canget7.transform.SetParent(getUI.list_Reward[i].trans_get);
                    getUI.obj_canget7.transform.localPosition = Vector3.zero;
                    getUI.obj_canget7.transform.localScale = Vector3.one;
                }
                else
                {
                    getUI.obj_canget.SetActive(true);
                    getUI.obj_canget.transform.SetParent(getUI.list_Reward[i].trans_get);
                    getUI.obj_canget.transform.localPosition = Vector3.zero;
                    getUI.obj_canget.transform.localScale = Vector3.one;
                }
                break;
            }
        }
    }

    void OnClose()
    {
        UIPanelManager.Instance.CloseUI(getUI.GetUIName());

        // Closing during the sign-reward guide, before that guide is passed, reports step 4 of it
        // to the guide checker.
        if (ProxyManager.guideDataProxy.GuideAvaliable && !ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.SignReward))
        {
            GuideChecker.GuideStepChecker(GuideType.SignReward, GuideStep.Step4, false);
        }
    }

    public void ShowPreivew(string reward)
    {
        string[] reawrds = reward.Split(',');
        for (int i = 0; i < itemrewards.Count; i++)
            itemrewards[i].gameObject.SetActive(false);

        for (int i = 0; i < reawrds.Length; i++)
        {
            string onereward = reawrds[i];
            // Same "goodsId:count" parsing as the reward popup: "3:10" gives goods 3 with count
            // 10, and an entry without a colon throws.
            int goodsid = int.Parse(onereward.Substring(0, onereward.IndexOf(":")));
            int count = int.Parse(onereward.Substring(onereward.IndexOf(":") + 1));
            if (i < itemrewards.Count)
            {
                itemrewards[i].InitBagItemplate(goodsid, count, true);
                itemrewards[i].gameObject.SetActive(true);
            }
            else
            {
                UIItem item = UnityUtil.CreateObject<UIItem>(getUI.obj_preview, getUI.table_preview.transform);
                item.gameObject.SetActive(true);
                item.InitBagItemplate(goodsid, count, true);
                itemrewards.Add(item);
            }
        }

        getUI.table_preview.repositionNow = true;
    }

    public class Notify
    {
        public const string Notify_RefreshUI = "UISginReward_RefreseUI";
        public const string Notify_ShowPreview = "UISginReward_ShowPreview";
        public const string Notify_HidePreview = "UISginReward_HidePreview";
        public const string Notify_RewardCanget = "UISginReward_RewardCanget";
    }
}
