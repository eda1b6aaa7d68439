/*
 * Lists purchasable shop items and shows purchase errors. When IAP is on, RefreshUI takes items
 * from the store's product collection; when it is off, it reads the shop template table. Entries
 * with no template or with a pack set are skipped, and pooled UIShopItem rows are reused.
 * Purchase-result notifications either finish a gold buy on the matching row or show an error
 * text. The gem button is shown only when IAP is off.
 */
using System;
using System.Collections.Generic;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using UnityEngine;
using UNet;
using UNetPkg;

public class UIShopMediator : BaseCommMediator<UIShop>
{
    public new const string NAME = "UIShopMediator";

    /// <summary>
    /// Row pool; rows are filled by a separate counter, so skipped entries leave no gaps.
    /// </summary>
    List<UIShopItem> list_shop;

    public UIShopMediator(UIShop ui)
        : base(NAME, ui)
    {
        list_shop = new List<UIShopItem>();

        EventDelegate.Add(ui.btn_close.onClick, OnClose);

        EventDelegate.Add(ui.btn_money.onClick, OnMoney);

        EventDelegate.Add(ui.btn_gem.onClick, OnGem);
    }

    protected override void AddNotifies()
    {
        AddNotifies<global::UIShopMediator.Notify>();

        AddNotify("ShopItemGet");
        AddNotify("PurchaseFail");
        AddNotify("PurchaseNotInitialize");
        AddNotify("ProductNotFind");
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                RefreshUI();
                break;
            case "ShopItemGet":
                // Body carries the shop id; every row with that id runs ProcessGoldBuy, whose
                // callback closes the panel.
                int shopid = (int)notification.Body;
                for (int i = 0; i < list_shop.Count; i++)
                {
                    if (list_shop[i].mshopid == shopid)
                        list_shop[i].ProcessGoldBuy(() =>
                        { UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false); }
                        );
                }
                break;
            case "PurchaseFail":
                getUI.obj_error.SetActive(true);
                // Body carries the failure text as a string.
                getUI.lb_error.text = (string)notification.Body;

                break;
            case "ProductNotFind":
                getUI.obj_error.SetActive(true);
                getUI.lb_error.text = "Product not find";
                break;
            case "PurchaseNotInitialize":
                getUI.obj_error.SetActive(true);
                getUI.lb_error.text = "controller not initial";
                break;
        }
    }

    void RefreshUI()
    {
        if (IAPManager.Instance.bOpenIAP)
        {
            UnityEngine.Purchasing.ProductCollection products = IAPManager.Instance.GetProducts();
            for (int i = 0; i < list_shop.Count; i++)
            {
                list_shop[i].gameObject.SetActive(false);
            }
            int index = 0;
            for (int i = 0; i < products.all.Length; i++)
            {
                // Products are matched to templates by the store-specific id; a product with no
                // template, or whose template names a pack, is not listed.
                ShopTemplate template = ProxyManager.shopTemplateProxy.GetTemplateBySku(products.all[i].definition.storeSpecificId);
                if (template == null)
                    continue;
                if (!string.IsNullOrEmpty(template.pack)) continue;
                // index counts only listed entries: if product 0 is skipped and products 1 and 2
                // are listed, they fill rows 0 and 1.
                if (index < list_shop.Count)
                {
                    list_shop[index].InitShopItem(products.all[i]);
                    list_shop[index].gameObject.SetActive(true);
                }
                else
                {
                    UIShopItem item = UnityUtil.CreateObject<UIShopItem>(getUI.obj_shop, getUI.table_shop.transform);
                    item.gameObject.SetActive(true);
                    item.InitShopItem(products.all[i]);
                    list_shop.Add(item);
                    // Relayout is requested only when a row is created; reused rows keep their
                    // positions.
                    getUI.table_shop.repositionNow = true;
                }
                index++;

            }
        }
        else
        {
            ShopTemplateProxy shop = ProxyManager.shopTemplateProxy;
            for (int i = 0; i < list_shop.Count; i++)
            {
                list_shop[i].gameObject.SetActive(false);
            }
            int index = 0;
            // Same filtering and pooling as the IAP branch, but over the template table by
            // position.
            for (int i = 0; i < shop.GetDataCount(); i++)
            {
                ShopTemplate template = shop.GetTemplateByIndex(i);
                if (template == null)
                    continue;
                if (!string.IsNullOrEmpty(template.pack)) continue;
                if (index < list_shop.Count)
                {
                    list_shop[index].InitShopItem(shop.GetTemplateByIndex(i));
                    list_shop[index].gameObject.SetActive(true);
                }

                else
                {
                    UIShopItem item = UnityUtil.CreateObject<UIShopItem>(getUI.obj_shop, getUI.table_shop.transform);
                    item.gameObject.SetActive(true);
                    item.InitShopItem(shop.GetTemplateByIndex(i));
                    list_shop.Add(item);
                    getUI.table_shop.repositionNow = true;
                }
                index++;
            }
        }
        getUI.btn_gem.gameObject.SetActive(!IAPManager.Instance.bOpenIAP);

    }

    void OnClose()
    {
        UIPanelManager.Instance.CloseUI(getUI.GetUIName());
    }

    void OnMoney()
    {
        // With IAP on, buys a fixed consumable id through IAPManager; otherwise only a sound
        // plays.
        if (IAPManager.Instance.bOpenIAP)
        {
            IAPManager.Instance.BuyConsumable("com.solviren.balls.1000coin");
        }
        else
        {
            AudioManager.Instance.PlayWavByName(SoundDefine.PAYMONEY);
        }
    }

    void OnGem()
    {
    }

    public class Notify
    {
        public const string Notify_RefreshUI = "UIShop_RefreshUI";
    }
}
