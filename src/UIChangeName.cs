/*
 * Name-change dialog holding an input field and confirm and cancel buttons; the mediator made in
 * Init handles them, and RefreshUI only sends that mediator's refresh notification.
 */
using UnityEngine;

public class UIChangeName : UIDialogBase
{
    public const string UIName = "UIChangeName";
	public UIButton btn_go;
	public UIButton btn_cancel;
	public UIInput input_name;
    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        InitMediator(new UIChangeNameMediator(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    public override void RefreshUI()
    {
        GameManager.GetSingleton().SendNotification("UIChangeName_RefreshUI");

    }
}
