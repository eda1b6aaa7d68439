/*
 * Shows a confirm box set up by a UIConfirmVO: description, optional cancel button, ok text and
 * callbacks. Each button runs its stored callback, if any, and then closes the panel.
 */
using System;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

public class UIConfirmBoxMediator : BaseCommMediator<UIConfirmBox>
{
    public const string NAME = "UIConfirmBoxMediator";
    private Action okCallback;
    private Action cancelCallback;

    public UIConfirmBoxMediator(UIConfirmBox ui) : base(NAME,ui)
    {
        // The confirm button runs OnClose, which invokes okCallback.
        EventDelegate.Add(ui.btn_confirm.onClick, OnClose);
        EventDelegate.Add(ui.btn_cancel.onClick, OnCancel);
    }

    public class Notify
    {
        public const string Notify_RefreshUI = "UIConfirmBox_RefreshUI";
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
                RefreshUI((UIConfirmVO)notification.Body);
                break;
        }
    }

    void RefreshUI(UIConfirmVO vo)
    {
        viewUI.btn_confirm.gameObject.SetActive(true);
        viewUI.btn_cancel.gameObject.SetActive(vo.withCancel);
        viewUI.lb_desc.text = vo.desc;
        // A null or empty oktext falls back to Utility.GetString(12).
        if(!string.IsNullOrEmpty(vo.oktext))
        {
            viewUI.lb_ok.text = vo.oktext;
        }
        else
        {
            viewUI.lb_ok.text = Utility.GetString(12);
        }
        // Each refresh replaces both callbacks, so a null in the VO clears the previous one.
        okCallback = vo.okCallback;
        cancelCallback = vo.cancelCallback;
        // The buttons are laid out again because the cancel button may have just been shown or
        // hidden.
        viewUI.table_button.repositionNow = true;
        viewUI.UpdateToTop();
    }

    private void OnCancel()
    {
        if (cancelCallback != null)
        {
            cancelCallback();
        }
        UIPanelManager.Instance.CloseUI(viewUI.GetUIName(), true);
    }

    private void OnClose()
    {
        // The callback runs before the close request is made.
        if (okCallback != null)
        {
            okCallback();
        }
        UIPanelManager.Instance.CloseUI(viewUI.GetUIName(), true);
    }
}
