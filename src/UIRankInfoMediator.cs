/*
 * Drives the score-rank info panel. The constructor wires the close, ok and join buttons, and both
 * the panel's own refresh notification and the shared "RankTimeChange" notification rerun
 * RefreshUI. RefreshUI reads the ScoreRank activity from the activity proxy on every call, so the
 * panel follows its current join state and countdown without keeping a copy.
 */
using System.Collections.Generic;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using UnityEngine;
using UNet;
using UNetPkg;

public class UIRankInfoMediator : BaseCommMediator<UIRankInfo>
{
    public new const string NAME = "UIRankInfoMediator";

    List<UIRankItem> uiranks;

    public UIRankInfoMediator(UIRankInfo ui)
        : base(NAME, ui)
    {
        EventDelegate.Add(ui.btn_close.onClick, OnClose);
        EventDelegate.Add(ui.btn_ok.onClick, OnOk);
        EventDelegate.Add(ui.btn_join.onClick, OnJoin);

        uiranks = new List<UIRankItem>();
    }

    protected override void AddNotifies()
    {
        AddNotifies<global::UIRankInfoMediator.Notify>();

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
                RefreshUI();
                break;
        }
    }

    void RefreshUI()
    {
        ScoreRank sr = ProxyManager.activityProxy.GetActivityT<ScoreRank>(Activity_Type.ScoreRank);

        getUI.lb_timeleft.gameObject.SetActive(sr.HasState(UNetPkg.RankState.CommingSoon));

        // Exactly one of the two buttons is visible: ok once the player has joined, join until
        // then.
        getUI.btn_ok.gameObject.SetActive(sr.hasJoin);
        getUI.btn_join.gameObject.SetActive(!sr.hasJoin);

        if (sr.HasState(UNetPkg.RankState.CommingSoon))
        {
            // activityTimeLeft is divided by 1000 to turn milliseconds into seconds before
            // formatting, e.g. 90000 gives 90, shown as hours, minutes and seconds.
            getUI.lb_timeleft.formatText(Utility.ParseTimeSeconds(sr.activityTimeLeft / 1000, Utility.TIME_FMT.SHOW_HMS_ALIGN, true, true));
        }
    }

    void OnClose()
    {
        UIPanelManager.Instance.CloseUI(getUI.GetUIName());
    }

    void OnOk()
    {
        UIPanelManager.Instance.CloseUI(getUI.GetUIName());
    }

    void OnJoin()
    {
        // Sends the join request and changes nothing locally; the ok/join buttons switch only when
        // RefreshUI next runs and finds hasJoin set.
        NetManager.Instance.SendData(0, PROTO_CODE.JOIN_SCORE, new MsgJoinScoreRankUp().ToByte());
    }

    public class Notify
    {
        public const string Notify_RefreshUI = "UIRankInfoMediator_RefreshUI";
    }
}
