/*
 * Drives the gift activity panel. A refresh reads the shop template named by the current Gift
 * activity and shows its discount, coins, pack items and countdown, plus store prices when IAP is
 * open. Go buys that template's sku through IAPManager or, without IAP, finishes the activity
 * directly. A GiftEnd notification closes the panel; if its body says the gift was bought, the
 * gold and reward items are first popped as collected. Reward item widgets are pooled in
 * itemrewards and reused across refreshes.
 */
using System;
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.Purchasing;

public class UIActivityMediator : BaseCommMediator<UIActivity>
{
    public const string NAME = "UIActivityMediator";

    /// <summary>
    /// Pool of reward item widgets; it only grows, and entries beyond the current pack are hidden
    /// rather than destroyed.
    /// </summary>
    private List<UIItem> itemrewards;
    
    public UIActivityMediator(UIActivity ui):base(NAME,ui)
    {
        EventDelegate.Add(ui.btn_go.onClick, OnClickGo);
        EventDelegate.Add(ui.btn_cancel.onClick, OnClickCancel);
        itemrewards = new List<UIItem>();
    }

    public class Notify
    {
        public const string Notify_RefreshUI = "UIActivity_RefreshUI";
    }

    protected override void AddNotifies()
    {
        AddNotifies<Notify>();
        AddNotify("GiftEnd");
        AddNotify("GiftTimeChange");
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                RefreshUI();
                break;
            case "GiftEnd":
                // The body is cast to bool, so a notification carrying any other type throws
                // InvalidCastException.
                ProcessActivityEnd((bool)notification.Body);
                break;
            case "GiftTimeChange":
                RefreshActivityTime();
                break;
        }
    }

    private void ProcessActivityEnd(bool isBuy)
    {
        if (isBuy)
        {
            List<UIItem> items = new List<UIItem>();
            viewUI.itemGold.mitemid = 9;
            items.Add(viewUI.itemGold);
            items.AddRange(itemrewards);
            // The panel closes only from the collect popup's callback, not right away.
            UIPopCenter.Instance.CollectPopItem(items, () =>
            {
                UIPanelManager.Instance.CloseUI(viewUI.GetUIName(),false);
            });
        }
        else
        {
            UIPanelManager.Instance.CloseUI(viewUI.GetUIName(), false);
        }
    }

    private void RefreshActivityTime()
    {
        viewUI.lb_timeleft.formatText(Utility.ParseTimeSeconds(ProxyManager.activityProxy.GetActivity(Activity_Type.Gift).activityTimeLeft / 1000, (Utility.TIME_FMT.SHOW_HMS_ALIGN)));
    }

    private void RefreshUI()
    {
        Gift curGift = ProxyManager.activityProxy.GetActivityT<Gift>(Activity_Type.Gift);
        int curTemplateId = curGift.currentActivity;
        switch (curTemplateId)
        {
            // The discount label is fixed per gift template id; any other id leaves the previous
            // text in place.
            case ConstDefine.FirstActivity:
                viewUI.lb_discount.text = "40";
                break;
            case ConstDefine.SecondActiviy:
                viewUI.lb_discount.text = "40";
                break;
            case ConstDefine.ThirdActivity:
                viewUI.lb_discount.text = "30";
                break;
        }

        var tempReward = ProxyManager.shopTemplateProxy.GetTemplateById(curTemplateId);
        viewUI.lb_coin.text = tempReward.coin.ToString();
        // pack holds id:count pairs joined by commas: "3:2,5:1" yields item 3 with count 2 and
        // item 5 with count 1. Each pair is split at its first colon and both parts are parsed
        // with int.Parse.
        string[] items = tempReward.pack.Split(',');

        //激活需要的
        for (int i=0; i<itemrewards.Count;i++)
        {
            // Every pooled widget is hidden first, so items left over from a longer earlier pack
            // do not stay visible.
            itemrewards[i].gameObject.SetActive(false);
        }

        //从池子里面拿
        for (int i=0;i< items.Length;i++)
        {
            string item = items[i];
            int itemid = int.Parse(item.Substring(0, item.IndexOf(":")));
            int itemcount = int.Parse(item.Substring(item.IndexOf(":") + 1));
            if (i< itemrewards.Count)
            {
                itemrewards[i].InitBagItemplate(itemid, itemcount, true);
                itemrewards[i].gameObject.SetActive(true);
            }
            else
            {
                // Pool exhausted: clone obj_item under table_items and keep the clone for later
                // refreshes.
                var tempUI = UnityUtil.CreateObject<UIItem>(viewUI.obj_item, viewUI.table_items.transform);
                tempUI.gameObject.SetActive(true);
                tempUI.InitBagItemplate(itemid, itemcount, true);
                itemrewards.Add(tempUI);
            }
        }
        RefreshActivityTime();
        // Asks the table to lay out its children again after items were shown, hidden or added.
        viewUI.table_items.repositionNow = true;

        if (IAPManager.Instance.bOpenIAP)
        {
            ProductCollection node = IAPManager.Instance.GetProducts();

            var tempShop = ProxyManager.shopTemplateProxy.GetTemplateByIdentify(tempReward.icon);

            Product oldproduct = null;
            // The loop keeps scanning after a match, so the last product with that store id is
            // used.
            for (int i = 0; i < node.all.Length; i++)
            {
                if (node.all[i].definition.storeSpecificId == tempShop.sku)
                {
                    oldproduct = node.all[i];
                }
            }
            viewUI.lb_oldpricetitle.text = oldproduct.metadata.isoCurrencyCode;
            viewUI.lb_oldprice.text = oldproduct.metadata.localizedPrice.ToString();

            // Resolves the same template as tempReward, through GetActivity and a cast to Gift.
            var shopTemplate = ProxyManager.shopTemplateProxy.GetTemplateById(((Gift)ProxyManager.activityProxy.GetActivity(Activity_Type.Gift)).currentActivity);

            Product discountproduct = null;
            for (int i = 0; i < node.all.Length; i++)
            {
                if (node.all[i].definition.storeSpecificId == shopTemplate.sku)
                {
                    discountproduct = node.all[i];
                }
            }
            // The currency code comes from the undiscounted product, not from the discounted one.
            viewUI.lb_discountpricetitle.text = oldproduct.metadata.isoCurrencyCode;
            viewUI.lb_discountprice.text = discountproduct.metadata.localizedPrice.ToString();
        }
    }

    private void OnClickGo()
    {
        Gift curGift = ProxyManager.activityProxy.GetActivityT<Gift>(Activity_Type.Gift);
        int curTemplateId = curGift.currentActivity;
        var tempShop = ProxyManager.shopTemplateProxy.GetTemplateById(curTemplateId);

        AudioManager.Instance.PlayConfirm();
        if (IAPManager.Instance.bOpenIAP)
        {
            IAPManager.Instance.BuyConsumable(tempShop.sku);
        }
        else
        {
            // Without IAP, the activity is finished directly with -1 instead of going through a
            // store purchase.
            curGift.FinishActivity(-1);
        }
    }

    private void OnClickCancel()
    {
        UIPanelManager.Instance.CloseUI(viewUI.GetUIName(),false);
    }
}
