/*
 * Runs the capture share panel. A refresh shows a 2000 gold reward text unless the player has
 * already shared, and Share opens the share menu. A ShareSuccess notification whose body is
 * ShareMain flies gold from the reward label, changes the label text and closes the panel.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

public class UICaptureMediator : BaseCommMediator<UICapture>
{
    public const string NAME = "UICaptureMediator";
    
    public UICaptureMediator(UICapture ui):base(NAME,ui)
    {
        EventDelegate.Add(ui.btn_share.onClick, OnShare);
        EventDelegate.Add(ui.btn_close.onClick, OnClose);
    }

    public class Notify
    {
        public const string Notify_RefreshUI = "UICapture_RefreshUI";
    }

    protected override void AddNotifies()
    {
        AddNotifies<Notify>();
        AddNotify("ShareSuccess");
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                RefreshUI();
                break;
            case "ShareSuccess":
                ProcessShareSuccess((string)notification.Body);
                break;
        }
    }

    private void ProcessShareSuccess(string msg)
    {
        // Share results with any other body are ignored; string.Compare returns 0 only when the
        // strings compare equal.
        if (string.Compare(msg, "ShareMain") != 0)
        {
            return;
        }
        // The first emotion sprite in the reward label is the start point for the flying gold, so
        // the label must contain one.
        UIPopCenter.Instance.GenerateFlyGold(viewUI.lb_reward.emotions[0].sprite.transform);
        viewUI.lb_reward.text = Utility.GetString(465);
        OnClose();
    }

    void RefreshUI()
    {
        if (ProxyManager.playerProxy.isShare)
        {
            return;
        }
        viewUI.lb_reward.formatText(ConstDefine.DYNAMIC_GOLD + "2000");
    }

    void OnShare()
    {
        ShareManager.Instance.ShowShareMenu();
    }

    void OnClose()
    {
        UIPanelManager.Instance.CloseUI(viewUI.GetUIName(), false);
    }
}
