/*
 * Lets the player rename. A refresh fills the input with the current name. Go rejects names the
 * bad word filter flags; otherwise it stores the name, sends a CHANGE_NAME message and closes the
 * panel. Cancel just closes it.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UNetPkg;

public class UIChangeNameMediator : BaseCommMediator<UIChangeName>
{
    public const string NAME = "UIChangeNameMediator";
    
    public UIChangeNameMediator(UIChangeName ui):base(NAME,ui)
    {
        EventDelegate.Add(ui.btn_go.onClick, OnClickGo);
        EventDelegate.Add(ui.btn_cancel.onClick, OnClickCancel);
    }

    public class Notify
    {
        public const string Notify_RefreshUI = "UIChangeName_RefreshUI";
    }

    protected override void AddNotifies()
    {
        AddNotifies<Notify>();
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                RefreshUI();
                break;
        }
    }

    void RefreshUI()
    {
        viewUI.input_name.defaultText = ProxyManager.playerProxy.playerName;
        viewUI.input_name.value = ProxyManager.playerProxy.playerName;
    }

    void OnClickGo()
    {
        string finalname = viewUI.input_name.value;
        if(BadWordFilter.Instance.Check(finalname))
        {
            Utility.PopConfirm("your name have sensitive words");
            // The panel stays open so the player can edit the name.
            return;
        }
        // The name is changed locally before the CHANGE_NAME message is sent.
        ProxyManager.playerProxy.ChangeName(finalname);
        NetManager.Instance.SendData(0, PROTO_CODE.CHANGE_NAME, new MsgChangeNameUp().ToByte());
        UIPanelManager.Instance.CloseUI(viewUI.GetUIName(), false);
    }

    void OnClickCancel()
    {
        UIPanelManager.Instance.CloseUI(viewUI.GetUIName(), false);
    }
}
