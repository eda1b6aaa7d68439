/*
 * Gem pop-up with only a close button; its mediator from Init handles it, and RefreshUI sends that
 * mediator's refresh notification.
 */
using UnityEngine;

public class UIGemPop : UIDialogBase
{
    public const string UIName = "UIGemPop";
	public UIButton btn_close;

    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        InitMediator(new UIGemPopMediator(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    public override void RefreshUI()
    {
        GameManager.GetSingleton().SendNotification("UIGemPop_RefreshUI");

    }
}
