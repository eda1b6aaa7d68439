/*
 * Shows the score-rank leaderboard and its countdown. RefreshUI runs on the panel's refresh
 * notification, rebuilds the rows from the ScoreRank activity's rank list and then updates the
 * timer; "RankTimeChange" updates only the timer through RefreshTime. Rows in uiranks are pooled
 * across refreshes: all are hidden, then reused by index, and new ones are cloned only when the
 * list grows.
 */
using System;
using System.Collections.Generic;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using UnityEngine;
using UNetPkg;

public class UIRankMediator : BaseCommMediator<UIRank>
{
    public new const string NAME = "UIRankMediator";

    /// <summary>
    /// Row pool that only grows; rows past the current rank count stay hidden.
    /// </summary>
    List<UIRankItem> uiranks;

    public UIRankMediator(UIRank ui)
        : base(NAME, ui)
    {
        EventDelegate.Add(ui.btn_close.onClick, OnClose);

        EventDelegate.Add(ui.btn_info.onClick, OnInfo);

        uiranks = new List<UIRankItem>();
    }

    protected override void AddNotifies()
    {
        AddNotifies<global::UIRankMediator.Notify>();

        AddNotify("RankTimeChange");
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                RefreshUI();
                break;
            case "RankTimeChange":
                RefreshTime();
                break;
        }
    }

    void RefreshUI()
    {
        List<RankPlayer> rankplayers = ProxyManager.activityProxy.GetActivityT<ScoreRank>(Activity_Type.ScoreRank).GetRankList();
        for (int i = 0; i < uiranks.Count; i++)
        {
            uiranks[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < rankplayers.Count; i++)
        {
            RankPlayer rankplayer = rankplayers[i];

            // Reuses an existing row at this index if there is one, e.g. with 5 pooled rows and 7
            // players, rows 0-4 are reused and two new rows are cloned from obj_rank.
            if (i < uiranks.Count)
            {
                uiranks[i].InitPlayer(rankplayer);
                uiranks[i].gameObject.SetActive(true);
            }
            else
            {
                UIRankItem item = UnityUtil.CreateObject<UIRankItem>(getUI.obj_rank, getUI.table_rank.transform);
                item.gameObject.SetActive(true);
                item.InitPlayer(rankplayer);

                uiranks.Add(item);
            }
        }

        // Asks the table to lay out its children again, because rows were shown, hidden or added.
        getUI.table_rank.repositionNow = true;

        RefreshTime();
    }

    void RefreshTime()
    {
        ScoreRank sr = ProxyManager.activityProxy.GetActivityT<ScoreRank>(Activity_Type.ScoreRank);

        // Same millisecond-to-second conversion as the info panel: 90000 shows as 90 seconds.
        getUI.lb_timeleft.formatText(Utility.ParseTimeSeconds(sr.activityTimeLeft / 1000, Utility.TIME_FMT.SHOW_HMS_ALIGN, true, true));
    }

    void OnClose()
    {
        UIPanelManager.Instance.CloseUI(getUI.GetUIName());
    }

    void OnInfo()
    {
        UIPanelManager.Instance.OpenUI("UIRankInfo");
    }

    public class Notify
    {
        public const string Notify_RefreshUI = "UIRankMediator_RefreshUI";
    }
}
