/*
 * Small pop-up with an OK button and a time-left label; the mediator from Init drives it, and
 * RefreshUI reaches that mediator only through the "UICollection_RefreshUI" notification.
 */
using UnityEngine;

public class UICollectionPop : UIDialogBase
{
    public const string UIName = "UICollectionPop";
    public UIButton btn_ok;
    public UILabel lb_timeleft;
    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        InitMediator(new UICollectionPopMediator(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    public override void RefreshUI()
    {
        GameManager.GetSingleton().SendNotification("UICollection_RefreshUI");

    }
}
