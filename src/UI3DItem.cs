/*
 * Shows one decoration item. Init3DItem stores the template id and icon, then uses CheckUnlock to
 * set both the tint and the lock overlay. CheckUnlock looks the template up by mitemid each time,
 * so mitemid must be set first. A click broadcasts the id as UIDecoration_SelectItem and then runs
 * the optional callback. SetSelected changes only the background scale and the shadow alpha.
 */
using System;
using UnityEngine;
using UNetPkg;
using serverproto;
using System.Collections.Generic;

public class UI3DItem : MonoBehaviour
{
    public UISprite sp_bg;
    public UISprite sp_icon;
    public Action callback;

    [HideInInspector]
    public int mitemid;

    [HideInInspector]
    public int mitemIndex;
    public bool bIsSelect;

    public GameObject obj_lock;
    public UILabel lb_levelcondition;
    //buy
    public UICostItem cost;

    public Transform trans_shadow;

    // Use this for initialization
    void Start()
    {
    }

    public void Init3DItem(Item3DTemplate template, Action _callback = null)
    {
        this.mitemid = template.id;
        sp_icon.spriteName = template.icon;
        callback = _callback;
        // A locked item is tinted black. The second call also refreshes the level label and the
        // cost.
        sp_icon.color = CheckUnlock() ? Color.white : Color.black;
        obj_lock.SetActive(!CheckUnlock(true));
    }

    void OnClick()
    {
        GameManager.GetSingleton().SendNotification("UIDecoration_SelectItem", mitemid);
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// unlock_type is a comma list: the first number is the kind and the second is the threshold.
    /// For example, "1,5" unlocks once cottage.current reaches 5, or when the bag already holds the
    /// unlock. Any other kind returns false, and an empty list throws.
    /// </summary>
    public bool CheckUnlock(bool updateUI = false)
    {
        // unlockinfo, buyprice
        Item3DTemplate template = ProxyManager.item3DTemplateProxy.GetTemplateById(mitemid);

        List<int> unlockinfoList = new List<int>();
        Utility.ParseIntString(template.unlock_type, ref unlockinfoList, ',');

        bool result = false;
        switch (unlockinfoList[0])
        {
            case 1:
                result = ProxyManager.cottageProxy.cottage.current >= unlockinfoList[1] || ProxyManager.bagProxy.HasItem3dUnlock(template.id);
                if (updateUI)
                {
                    lb_levelcondition.gameObject.SetActive(!result);
                    lb_levelcondition.formatText(ConstDefine.DYNAMIC_LOCK, unlockinfoList[1]);
                    cost.gameObject.SetActive(result);
                    cost.SetCost(PriceType.Gold, template.buy_price);
                }
                break;
            default:
                result = false;
                break;
        }
        return result;
    }

    public void SetSelected(bool isSelect)
    {
        bIsSelect = isSelect;
        sp_bg.cachedTransform.localScale = isSelect ? Vector3.one * 1.2f : Vector3.one;
        Color c = trans_shadow.GetComponent<UISprite>().color;
        if (isSelect)
        {
            c.a = 0.8f;
            trans_shadow.localPosition = new Vector3(30f, -30f, 0f);
        }
        else
        {
            // Both branches put the shadow at (30, -30); only the alpha differs.
            c.a = 1.0f;
            trans_shadow.localPosition = new Vector3(30f, -30f, 0f);
        }
        trans_shadow.GetComponent<UISprite>().color = c;
    }
}
