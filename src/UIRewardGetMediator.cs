/*
 * Shows a popup of reward items parsed from a comma-separated "goodsId:count" string and animates
 * them in. RefreshUI fills pooled rows at alpha 0 and sets type 0. The table-appear notification
 * then fades the rows in with staggered tweens, and each finished tween adds a particle effect.
 * The set-reward-type notification switches to type 1, with the basket shown and other texts.
 * Closing collects the items, destroys the effects and, for type 1, continues the Progression
 * activity's reward chain.
 */
using System;
using System.Collections.Generic;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using UnityEngine;
using UNet;
using UNetPkg;

public class UIRewardGetMediator : BaseCommMediator<UIRewardGet>
{
    public new const string NAME = "UIRwardGetMediator";

    List<UIItem> itemrewards;
    List<GameObject> effects;
    /// <summary>
    /// 0 for a plain reward, 1 for a progression reward; only 1 makes closing move on to the next
    /// progression reward.
    /// </summary>
    int type;
    /// <summary>
    /// Next row to get a particle effect; each tween-finish callback reads it and advances it, and
    /// only RefreshUI resets it.
    /// </summary>
    int rewardindex;

    public UIRewardGetMediator(UIRewardGet ui)
        : base(NAME, ui)
    {
        EventDelegate.Add(ui.btn_close.onClick, OnClose);

        itemrewards = new List<UIItem>();
        effects = new List<GameObject>();
    }

    protected override void AddNotifies()
    {
        AddNotifies<global::UIRewardGetMediator.Notify>();

    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                RefreshUI((string)notification.Body);
                break;
            case Notify.Notify_TableAppear:
                TableAppear();
                break;
            case Notify.Notify_SetRewardType:
                // Must come after RefreshUI, which sets type back to 0 and rewrites both texts.
                type = 1;
                getUI.obj_basket.SetActive(true);
                getUI.obj_gift.SetActive(false);
                getUI.lb_title.text = Utility.GetString(494);
                getUI.lb_desc.text = Utility.GetString(495);
                break;

        }
    }

    void RefreshUI(string reward)
    {
        type = 0;
        getUI.lb_title.text = Utility.GetString(419);
        getUI.lb_desc.text = Utility.GetString(420);
        rewardindex = 0;
        // E.g. "1001:5,1002:20" gives goods 1001 with count 5 and goods 1002 with count 20; an
        // entry without a colon makes IndexOf return -1 and Substring throw.
        string[] reawrds = reward.Split(',');
        for (int i = 0; i < itemrewards.Count; i++)
            itemrewards[i].gameObject.SetActive(false);

        for (int i = 0; i < reawrds.Length; i++)
        {
            string onereward = reawrds[i];
            int goodsid = int.Parse(onereward.Substring(0, onereward.IndexOf(":")));
            int count = int.Parse(onereward.Substring(onereward.IndexOf(":") + 1));
            if (i < itemrewards.Count)
            {
                itemrewards[i].InitBagItemplate(goodsid, count, true);
                itemrewards[i].gameObject.SetActive(true);
            }
            else
            {
                UIItem item = UnityUtil.CreateObject<UIItem>(getUI.obj_rewarditem, getUI.table_reward.transform);
                item.gameObject.SetActive(true);
                item.InitBagItemplate(goodsid, count, true);
                itemrewards.Add(item);
            }
        }

        getUI.table_reward.repositionNow = true;

        // Covers the whole pool, hidden rows too, so each row stays transparent until TableAppear
        // fades it in.
        for (int i = 0; i < itemrewards.Count; i++)
        {
            itemrewards[i].GetComponent<UISprite>().alpha = 0;
        }
        getUI.UpdateToTop();

    }

    void OnClose()
    {
        // Cleanup runs inside the callback passed to CollectPopItem, not directly here.
        UIPopCenter.Instance.CollectPopItem(itemrewards, () =>
        {
            AudioManager.Instance.PlayConfirm();
            for (int i = 0; i < effects.Count; i++)
            {
                effects[i].gameObject.SetActive(false);
                UnityEngine.Object.Destroy(effects[i].gameObject);
            }
            effects.Clear();
            UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
            if (type == 1)
            {
                //get next reward.
                Progression progres = ProxyManager.activityProxy.GetActivityT<Progression>(Activity_Type.Progression);
                if (progres.HasNewReward())
                {
                    progres.ShowNewReward();
                }
                else
                {
                    // With no reward pending and curRewardGet at 3 the activity ends; in both
                    // cases the game state moves to WaitForFinishCottage.
                    if (progres.curRewardGet == 3)
                    {
                        progres.EndActivity();
                    }
                    LevelManager.Instance.gameStatus = GameState.WaitForFinishCottage;
                }
            }
        });
    }

    public void TableAppear()
    {
        UITweener t = null;
        UITweener last = getUI.obj_rewarditem.GetComponent<UITweener>();
        for (int i = 0; i < itemrewards.Count; i++)
        {
            itemrewards[i].GetComponent<UISprite>().alpha = 1;
            t = itemrewards[i].GetComponent<UITweener>();
            t.ResetToBeginning();
            // Staggers the starts by the template tween's delay: with 0.1, row 0 starts at once,
            // row 1 after 0.1, row 2 after 0.2.
            t.delay = last.delay * i;
            t.PlayForward();
            if (i == itemrewards.Count - 1)
            {

                EventDelegate.Add(t.onFinished, () =>
                {

                    // rewardindex++ picks rows in callback order rather than by i; the effect is
                    // parented to that row, tied to its sp_bg widget, and kept in effects so
                    // OnClose can destroy it.
                    GameObject go = Utility.CreateParticleEffect(ParticleDefine.ITEMEFFECT, itemrewards[rewardindex++].transform, false);
                    go.GetComponent<UIParticles>().parentWiget = itemrewards[rewardindex - 1].sp_bg;//override the particls default widget
                    go.GetComponent<UIParticles>().isForward = false;
                    effects.Add(go);

                });
            }

            else
            {
                // Drops callbacks left from an earlier TableAppear before adding this row's
                // callback.
                t.onFinished.Clear();
                EventDelegate.Add(t.onFinished, () =>
                {

                    GameObject go = Utility.CreateParticleEffect(ParticleDefine.ITEMEFFECT, itemrewards[rewardindex++].transform, false);
                    go.GetComponent<UIParticles>().parentWiget = itemrewards[rewardindex - 1].sp_bg;//override the particls default widget
                    go.GetComponent<UIParticles>().isForward = false;
                    effects.Add(go);

                });
            }
        }

    }

    public class Notify
    {
        public const string Notify_RefreshUI = "UIRewardGet_RefreshUI";
        public const string Notify_TableAppear = "UIRewardGet_TableAppear";
        public const string Notify_SetRewardType = "UIRewardGet_SetRewardType";
    }
}
