/*
 * Runs the rate prompt. The go button records the rate through the player proxy and opens the
 * store listing. Cancel resets the rate state through the version proxy and closes the panel. On
 * the rate-success notification the panel closes and a fly-gold effect starts from the label's
 * first emotion sprite.
 */
using PureMVC.Patterns;
using PureMVC.Interfaces;
using UnityEngine;
using UNet;
using UNetPkg;

public class UIRateMediator : BaseCommMediator<UIRate>
{
    public new const string NAME = "UIRateMediator";

    public UIRateMediator(UIRate ui)
        : base(NAME, ui)
    {
        EventDelegate.Add(ui.btn_go.onClick, OnClickGo);

        EventDelegate.Add(ui.btn_cancel.onClick, OnClickCancel);
    }

    protected override void AddNotifies()
    {
        AddNotifies<global::UIRateMediator.Notify>();
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                RefreshUI();
                break;
            case Notify.Notify_RateSuccess:
                UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
                // The effect starts from the first emotion sprite of the reward label, so that
                // label must hold at least one emotion.
                UIPopCenter.Instance.GenerateFlyGold(getUI.lb_rate.emotions[0].sprite.transform);
                break;
        }
    }

    void RefreshUI()
    {
        getUI.lb_rate.formatText(ConstDefine.DYNAMIC_GOLD + 1000);
    }

    void OnClickGo()
    {
        ProxyManager.playerProxy.ProcessRate();

        string url = string.Empty;
        // Builds a store details URI from a fixed package id and hands it to Application.OpenURL;
        // this handler does not close the panel.
        url = string.Format("market://details?id={0}", "com.zendaVo.fruityJourney");
        Application.OpenURL(url);

        AudioManager.Instance.PlayConfirm();

        AnalyticsManager.Instance.NewDesignEvent("GotoRate");
    }

    void OnClickCancel()
    {
        ProxyManager.versionProxy.ResetRate();
        UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
    }

    public class Notify
    {
        public const string Notify_RefreshUI = "UIRate_RefreshUI";
        public const string Notify_RateSuccess = "UIRate_RateSuccess";
    }
}
