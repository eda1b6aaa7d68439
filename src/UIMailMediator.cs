/*
 * Shows one UIMailItem per mail in the mail proxy's list, rebuilding it on the panel's refresh
 * notification or on GameNotify.MailChange. Items are kept in mailitems and reused across
 * refreshes; this mediator never destroys them. The close button closes the panel through
 * UIPanelManager.
 */
using System.Collections.Generic;
using UnityEngine;
using PureMVC.Interfaces;

public class UIMailMediator : BaseCommMediator<UIMail>
{
    public new const string NAME = "UIMailMediator";
    public class Notify
    {
        public const string Notify_RefreshUI = "UIMail_RefreshUI";
    }

    List<UIMailItem> mailitems;

    public UIMailMediator(UIMail ui)
        : base(NAME, ui)
    {
        EventDelegate.Add(ui.btn_close.onClick, OnClickClose);
        mailitems = new List<UIMailItem>();
    }

    protected override void AddNotifies()
    {
        AddNotifies<Notify>();
        AddNotify(GameNotify.MailChange);
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                RefreshUI();
                break;
            case GameNotify.MailChange:
                RefreshUI();
                break;
        }
    }

    // One item per mail; an item opens UISupply, where the mail is read and its reward taken.
    void RefreshUI()
    {
        List<Mail> mails = ProxyManager.mailProxy.mails;
        // Every kept item is hidden first, so when the list drops from 5 mails to 3, the last two
        // items stay hidden.
        for (int i = 0; i < mailitems.Count; i++)
        {
            mailitems[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < mails.Count; i++)
        {
            if (i < mailitems.Count)
            {
                mailitems[i].InitMail(mails[i]);
                mailitems[i].gameObject.SetActive(true);
            }
            else
            {
                // A new item is cloned from obj_mail under table_mail only when there are more
                // mails than kept items.
                UIMailItem item = UnityUtil.CreateObject<UIMailItem>(getUI.obj_mail, getUI.table_mail.transform);
                item.gameObject.SetActive(true);
                item.InitMail(mails[i]);
                mailitems.Add(item);
            }
        }
        // This tells the NGUI table to lay out the shown items again.
        getUI.table_mail.repositionNow = true;
    }

    void OnClickClose()
    {
        UIPanelManager.Instance.CloseUI(getUI.GetUIName());
    }
}
