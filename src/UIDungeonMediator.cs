/*
 * Shows the dungeon selected by cottageProxy.curDungeon, using the template from
 * dungeonTemplateProxy for rewards, name, description, challenge lines and unlock cost. The
 * dungeon counts as locked when curDungeon is beyond dungeon.curDungeon. Otherwise the challenge
 * progress, remaining chances and claim state are shown. Unlock and claim go to
 * cottageProxy.dungeon, and the panel redraws when "DungeonUnlock" or "DungeonRewardGet" arrives.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System;
using UnityEngine;

public class UIDungeonMediator : BaseCommMediator<UIDungeon>
{
    public class Notify
    {
        public const string Notify_RefreshUI = "UIDungeon_RefreshUI";
    }

    public const string NAME = "UIDungeonMediator";
    /// <summary>
    /// Pooled rows, hidden and reused on each refresh and created only when more are needed.
    /// </summary>
    List<UIItem> itemrewards;
    List<UIDungeonChallengeItem> itemchallenges;

    public UIDungeonMediator(UIDungeon ui)
        : base(NAME, ui)
    {
        EventDelegate.Add(ui.btn_back.onClick, new EventDelegate.Callback(OnClickBack));
        EventDelegate.Add(ui.btn_start.onClick, new EventDelegate.Callback(OnStart));
        EventDelegate.Add(ui.btn_unlock.onClick, new EventDelegate.Callback(OnUnlock));
        EventDelegate.Add(ui.btn_getreward.onClick, new EventDelegate.Callback(OnGetReward));
        itemrewards = new List<UIItem>();
        itemchallenges = new List<UIDungeonChallengeItem>();
    }

    protected override void AddNotifies()
    {
        AddNotifies<Notify>();
        AddNotify("DungeonUnlock");
        AddNotify("DungeonRewardGet");
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            // All three notifications trigger a full redraw.
            case Notify.Notify_RefreshUI:
                RefreshUI();
                break;
            case "DungeonUnlock":
                RefreshUI();
                break;
            case "DungeonRewardGet":
                RefreshUI();
                break;
        }
    }

    void RefreshUI()
    {
        CottageProxy cp = ProxyManager.cottageProxy;
        UNetPkg.DungeonTemplate dt = ProxyManager.dungeonTemplateProxy.GetTemplateById(cp.curDungeon);
        // finish_reward is a comma list of "type:count". For example, "1:100,3:5" gives type 1
        // with 100 and type 3 with 5. An entry without ':' throws, because IndexOf returns -1.
        string[] str = dt.finish_reward.Split(',');
        for (int i = 0; i < itemrewards.Count; i++)
        {
            itemrewards[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < str.Length; i++)
        {
            string s = str[i];
            int itemtype = int.Parse(s.Substring(0, s.IndexOf(":")));
            int itemcount = int.Parse(s.Substring(s.IndexOf(":") + 1));
            if (i < itemrewards.Count)
            {
                itemrewards[i].InitBagItemplate(itemtype, itemcount, true);
                itemrewards[i].gameObject.SetActive(true);
                // obj_get marks each reward as already claimed.
                itemrewards[i].obj_get.SetActive(cp.dungeon.getreward);
            }
            else
            {
                UIItem newobj = UnityUtil.CreateObject<UIItem>(getUI.obj_rewarditem, getUI.table_reward.transform, true);
                newobj.gameObject.SetActive(true);
                newobj.InitBagItemplate(itemtype, itemcount, true);
                newobj.obj_get.SetActive(cp.dungeon.getreward);
                itemrewards.Add(newobj);
            }
        }
        getUI.table_reward.repositionNow = true;
        getUI.lb_name.text = Utility.GetString(dt.dungeon_name);
        getUI.lb_Desc.text = Utility.GetString(dt.dungeon_des);
        // Locked dungeons show only the gem unlock cost, and the challenge rows are left as they
        // were.
        if (cp.curDungeon > cp.dungeon.curDungeon)
        {
            getUI.obj_lock.SetActive(true);
            getUI.obj_unlock.SetActive(false);
            getUI.lb_gemNeed.SetCost(PriceType.Gem, dt.unlock_gem, false);
        }
        else
        {
            getUI.obj_lock.SetActive(false);
            getUI.obj_unlock.SetActive(true);
            // Start is offered while curChallenge is 2 or less and chances remain. Once
            // curChallenge passes 2, the reward button appears until the reward is claimed. For
            // example, curChallenge 3 with getreward false shows only the reward button.
            getUI.btn_start.gameObject.SetActive(cp.dungeon.curChallenge <= 2 && cp.dungeon.chanceLeft > 0);
            getUI.btn_getreward.gameObject.SetActive(cp.dungeon.curChallenge > 2 && !cp.dungeon.getreward);
            getUI.lb_chanceLeft.gameObject.SetActive(cp.dungeon.curChallenge <= 2);
            getUI.lb_chanceLeft.formatText(cp.dungeon.chanceLeft);
            getUI.obj_hasget.SetActive(cp.dungeon.getreward);
            // Marks the state where challenges remain but no chances are left.
            getUI.obj_nochance.SetActive(cp.dungeon.curChallenge <= 2 && !(cp.dungeon.chanceLeft > 0));
            string[] challengestr = dt.dungeon_level_desc.Split(',');
            for (int i = 0; i < itemchallenges.Count; i++)
            {
                itemchallenges[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < challengestr.Length; i++)
            {
                // A row counts as done when curChallenge is above its index. For example,
                // curChallenge 2 marks rows 0 and 1.
                bool done = cp.dungeon.curChallenge > i;
                if (i < itemchallenges.Count)
                {
                    itemchallenges[i].InitChallenge(i, challengestr[i], done);
                    itemchallenges[i].gameObject.SetActive(true);
                }
                else
                {
                    UIDungeonChallengeItem newobj = UnityUtil.CreateObject<UIDungeonChallengeItem>(getUI.obj_challenge, getUI.table_challenge.transform, true);
                    newobj.gameObject.SetActive(true);
                    newobj.InitChallenge(i, challengestr[i], done);
                    itemchallenges.Add(newobj);
                }
            }
            getUI.table_challenge.repositionNow = true;
        }
    }

    private void OnClickBack()
    {
        // Returns to town by way of the loading state.
        StateManager.Instance.SetNextState(GAME_STATE.GAME_STATE_LOADING, GAME_STATE.GAME_STATE_TOWN);
    }

    private void OnStart()
    {
        UIPanelManager.Instance.OpenUI("UIStartGame");
        // Opens the start panel and asks it to refresh, passing false as the body.
        GameManager.GetSingleton().SendNotification("UIStartGame_RefreshUI", false);
    }

    private void OnUnlock()
    {
        // This handler does not redraw the panel; that happens when a "DungeonUnlock" notification
        // arrives.
        ProxyManager.cottageProxy.dungeon.UnlockDungeon(ProxyManager.cottageProxy.curDungeon);
    }

    private void OnGetReward()
    {
        // Likewise, the redraw waits for a "DungeonRewardGet" notification.
        ProxyManager.cottageProxy.dungeon.GetReward(ProxyManager.cottageProxy.curDungeon);
    }
}
