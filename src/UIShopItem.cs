/*
 * Fills a shop entry either from a store Product, whose ShopTemplate is looked up by store SKU and
 * whose localized price is shown, or directly from a ShopTemplate with a fixed price. Both paths
 * store the coin amount, bonus, SKU and shop id for OnBuy. OnBuy buys through IAPManager when it
 * is open; otherwise it passes the negated sum of gold and bonus to GoldChange and posts
 * ShopItemGet with the shop id.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;
using UNetPkg;

public class UIShopItem : MonoBehaviour {
    public UILabel itemdesc;
    public UICostItem price;
    public UIButton btn_buy;
    public UISprite sp_icon;
    public int gold;
    public int bonus;
    public string shopSKU;
    public UILabel lb_saleCount;
    public UIItem itemGold;
    [HideInInspector]
    public int mshopid;
    // 初始化
    public void InitShopItem(Product product)
    {
        ShopTemplate st = ProxyManager.shopTemplateProxy.GetTemplateBySku(product.definition.storeSpecificId);
        // Without a bonus only the coin amount is shown; otherwise both amounts are formatted with
        // N0, so 12000 becomes 12,000 under a culture that groups with commas.
        if (st.bonus == 0)
        {
            itemdesc.text = string.Format("{0:N0}", st.coin);
        }
        else
        {
            itemdesc.formatText(string.Format("{0:N0}", st.coin), string.Format("{0:N0}", st.bonus));
        }
        price.SetCost(PriceType.Currency, product.metadata.localizedPrice, false, product.metadata.isoCurrencyCode);
        gold = st.coin;
        bonus = st.bonus;
        shopSKU = product.definition.storeSpecificId;
        sp_icon.spriteName = st.icon;
        sp_icon.MakePixelPerfect();
        mshopid = st.id;
    }

    public void InitShopItem(ShopTemplate template)
    {
        if (template.bonus == 0)
        {
            itemdesc.text = string.Format("{0:N0}", template.coin);
        }
        else
        {
            itemdesc.formatText(string.Format("{0:N0}", template.coin), string.Format("{0:N0}", template.bonus));
        }
        // 666 with scale 2 is 6.66, so this path shows that fixed USD price instead of a
        // store-localized one.
        decimal dec = new System.Decimal(666, 0, 0, false, 2);
        price.SetCost(PriceType.Currency, dec, false, "USD");
        gold = template.coin;
        bonus = template.bonus;
        shopSKU = template.sku;
        sp_icon.spriteName = template.icon;
        sp_icon.MakePixelPerfect();
        mshopid = template.id;
    }
	// Use this for initialization
	void Start () {
        EventDelegate.Add(btn_buy.onClick, OnBuy);
	}

    void OnBuy()
    {
        AudioManager.Instance.PlayConfirm();
        if(IAPManager.Instance.bOpenIAP){
            IAPManager.Instance.BuyConsumable(shopSKU);
        }
        else{
            // For example, gold 1000 with bonus 200 calls GoldChange(-1200, true, false).
            ProxyManager.playerProxy.GoldChange(-1 * (gold + bonus), true, false);
            GameManager.GetSingleton().SendNotification("ShopItemGet", mshopid);
        }
    }

    /// <summary>
    /// Wraps itemGold as the only reward so that CollectPopItem runs its fly animation; cb is
    /// invoked by CollectPopItem right after the flights start, not when they land.
    /// </summary>
    public void ProcessGoldBuy(System.Action cb)
    {
        itemGold.mitemid = 9;
        List<UIItem> rewards = new List<UIItem>();
        rewards.Add(itemGold);
        UIPopCenter.Instance.CollectPopItem(rewards, cb);
    }
}
