/*
 * Shows a text bubble: a refresh notification carries the string to display and raises the panel
 * to the top. OnCancel and OnClose each run their callback when one is set and then close the
 * panel.
 */
using System;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

public class UIBubbleMediator : BaseCommMediator<UIBubble>
{
    public const string NAME = "UIBubbleMediator";
    private Action okCallback;
    private Action cancelCallback;

    public UIBubbleMediator(UIBubble ui) : base(NAME,ui)
    {

    }

    public class Notify
    {
        public const string Notify_RefreshUI = "UIBubble_RefreshUI";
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
                // The body is cast to string, so a notification carrying anything other than a
                // string or null throws.
                RefreshUI((string)notification.Body);
                break;
        }
    }

    void RefreshUI(string content)
    {
        viewUI.lb_content.text = content;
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
        if (okCallback != null)
        {
            okCallback();
        }
        UIPanelManager.Instance.CloseUI(viewUI.GetUIName(), true);
    }
}
