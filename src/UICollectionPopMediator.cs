/*
 * Shows the time left of the Progression activity: a refresh and each ProgressionTimeChange
 * notification rewrite the label, and OK closes the panel.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

public class UICollectionPopMediator : BaseCommMediator<UICollectionPop>
{
    public const string NAME = "UICollectionPopMediator";
    
    public UICollectionPopMediator(UICollectionPop ui):base(NAME,ui)
    {
        // The OK button is the only control wired up, and it closes the panel without any
        // callback.
        EventDelegate.Add(ui.btn_ok.onClick, OnClose);
    }

    public class Notify
    {
        public const string Notify_RefreshUI = "UICollection_RefreshUI";
    }

    protected override void AddNotifies()
    {
        AddNotifies<Notify>();
        AddNotify("ProgressionTimeChange");
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                RefreshUI();
                break;
            case "ProgressionTimeChange":
                RefreshTime();
                break;
        }
    }

    private void RefreshTime()
    {
        // The time left is divided by 1000 before ParseTimeSeconds formats it with SHOW_HMS_ALIGN.
        viewUI.lb_timeleft.text = Utility.ParseTimeSeconds(ProxyManager.activityProxy.GetActivity(Activity_Type.Progression).activityTimeLeft / 1000, (Utility.TIME_FMT.SHOW_HMS_ALIGN));
    }

    void RefreshUI()
    {
        // A refresh only updates the countdown.
        RefreshTime();
    }

    void OnClose()
    {
        UIPanelManager.Instance.CloseUI(viewUI.GetUIName(), false);
    }
}
