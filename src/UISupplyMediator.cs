/*
 * Mediator for a supply mail dialog that shows a mail's opening and closing text and its item
 * rewards, then hands the rewards to the pop-up center when claimed. A refresh notification
 * carries the Mail in its body. RefreshUI builds the view from either the mail's own text (dynamic
 * mails) or its type's template, reusing a pool of reward icons. The claim button closes the
 * dialog and marks non-dynamic mails read.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using UnityEngine;

public class UISupplyMediator : BaseCommMediator<UISupply>
{
    public new const string NAME = "UISupplyMediator";
    public class Notify
    {
        public const string Notify_RefreshUI = "UISupply_RefreshUI";
    }

    Mail curMail;
    bool isGet;
    /// <summary>
    /// Icon pool created in AddNotifies, so RefreshUI depends on that having run; icons are reused
    /// across refreshes and only ever added.
    /// </summary>
    List<UIItem> itemrewards;

    public UISupplyMediator(UISupply ui)
        : base(NAME, ui)
    {
        EventDelegate.Add(ui.btn_ok.onClick, OnClickGo);
    }

    protected override void AddNotifies()
    {
        AddNotifies<Notify>();
        itemrewards = new List<UIItem>();
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                // The body must be a Mail, or the cast throws.
                RefreshUI((Mail)notification.Body);
                break;
        }
    }
    void RefreshUI(Mail _mail, bool isget = false)
    {
        this.isGet = isget;
        this.curMail = _mail;
        if (curMail.isDynamic)
        {
            // Dynamic mails carry their text in param2 as "start;end" and show no rewards, so
            // every pooled icon is hidden and the mail counts as claimed.
            string[] param = curMail.param2.Split(';');
            getUI.lb_start.text = Utility.GetString(param[0]);
            getUI.lb_end.text = Utility.GetString(param[1]);
            for (int i = 0; i < itemrewards.Count; i++)
            {
                itemrewards[i].gameObject.SetActive(false);
            }
            getUI.lb_btn.text = Utility.GetString(12);
            isGet = true;
        }
        else
        {
            // Other mails take their text from the template for their type, whose content is also
            // split on ';' into start and end parts.
            UNetPkg.MailTemplate template = ProxyManager.mailTemplateProxy.GetTemplateByType(curMail.mailType);
            string[] values = template.content.Split(';');
            getUI.lb_start.text = Utility.GetString(values[0]);
            getUI.lb_end.text = Utility.GetString(values[1]);
            if (isget)
            {
                for (int i = 0; i < itemrewards.Count; i++)
                {
                    itemrewards[i].obj_get.SetActive(true);
                }
            }
            else
            {
                string reward = curMail.param1;
                // param1 holds "id:count" pairs separated by commas; for example "101:5,102:3"
                // gives item 101 with count 5, then item 102 with count 3. A pair without ':' or
                // with non-numeric parts throws, since IndexOf returns -1 and int.Parse rejects
                // the text.
                string[] items = reward.Split(',');
                // All pooled icons are hidden first, so icons left from a longer earlier list
                // don't stay visible.
                for (int i = 0; i < itemrewards.Count; i++)
                {
                    itemrewards[i].gameObject.SetActive(false);
                }
                for (int i = 0; i < items.Length; i++)
                {
                    string str = items[i];
                    int itemId = int.Parse(str.Substring(0, str.IndexOf(":")));
                    int num = int.Parse(str.Substring(str.IndexOf(":") + 1));

                    // Existing icons are filled in order, and only pairs beyond the pool size
                    // create new icons from the template under the reward table.
                    if (i < itemrewards.Count)
                    {
                        itemrewards[i].InitBagItemplate(itemId, num, true);
                        itemrewards[i].gameObject.SetActive(true);
                        itemrewards[i].obj_get.SetActive(isget);
                    }
                    else
                    {
                        UIItem itemIcon = UnityUtil.CreateObject<UIItem>(getUI.obj_rewarditem, getUI.table_reward.transform);
                        itemIcon.gameObject.SetActive(true);
                        itemIcon.InitBagItemplate(itemId, num, true);
                        itemIcon.obj_get.SetActive(isget);
                        itemrewards.Add(itemIcon);
                    }
                }
            }
            // Asks the table to lay out its children again, now that icons were shown, hidden or
            // added.
            getUI.table_reward.repositionNow = true;
            if (isget)
            {
                getUI.lb_btn.text = Utility.GetString(12);
            }
            else
            {
                getUI.lb_btn.text = Utility.GetString(581);
            }
        }
    }

    void OnClickGo()
    {
        AudioManager.Instance.PlayWavByName(SoundDefine.GETREWARD, false);
        // The whole pool is passed, including any icons hidden by this refresh.
        UIPopCenter.Instance.CollectPopItem(itemrewards);
        UIPanelManager.Instance.CloseUI(getUI.GetUIName());
        if (curMail.isDynamic)
        {

        }
        else
        {
            // Only template-based mails are marked read; dynamic ones are left as they are.
            curMail.Read();
        }
    }

    void OnClickCancel()
    {
        UIPanelManager.Instance.CloseUI(getUI.GetUIName());
    }

}
