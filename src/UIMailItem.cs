/*
 * Lists one mail: dynamic mails show param1, and other mails show the title of the template for
 * their type. Only the id is kept, so OnRead fetches the current Mail from mailProxy and hands it
 * to the supply panel it opens just before.
 */
using UnityEngine;

public class UIMailItem : MonoBehaviour
{

    public UISprite sp_icon;
    public UILabel lb_desc;
    public UIButton btn_get;

    int mailId;

    void Start()
    {
        EventDelegate.Add(btn_get.onClick,OnRead);
    }

    /// <summary>
    /// 初始化邮件
    /// </summary>
    /// <param name="mail"></param>
    public void InitMail(Mail mail)
    {
        mailId = mail.mailId;

  
            if (mail.isDynamic)
            {
                lb_desc.formatText(mail.param1);
            }
            else
            {
                var _mail = ProxyManager.mailTemplateProxy.GetTemplateByType(mail.mailType);
                lb_desc.formatText(_mail.title);
            }
    }

    void OnRead()
    {
        Mail mail = ProxyManager.mailProxy.GetMail(mailId);

        //跳转到对应的面板
        UIPanelManager.Instance.OpenUI("UISupply");
        GameManager.GetSingleton().SendNotification("UISupply_RefreshUI", mail);
    }
}
