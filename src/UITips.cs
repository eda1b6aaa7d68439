/*
 * Sets up a small tips dialog with an enter button and a pet sprite. Its mediator does the work.
 */
using UnityEngine;
using PureMVC.Interfaces;

public class UITips : UIDialogBase
{
    public const string UIName = "UITips";
    public UIButton btn_enter;
    public UI2DSprite sp_pet;

    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        InitMediator(new UITipsMediator(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Refreshing sends a notification, so the mediator listening for it updates the view.
    /// </summary>
    public override void RefreshUI()
    {
        GameManager.GetSingleton().SendNotification("UITips_RefreshUI");
    }
}
