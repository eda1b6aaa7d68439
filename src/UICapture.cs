/*
 * Dialog that shows a captured texture with share and close buttons and a reward label; its
 * mediator from Init does the work and is reached for refresh by a named notification.
 */
using UnityEngine;

public class UICapture : UIDialogBase
{
    public const string UIName = "UICapture";
	public UITexture tex_capture;
	public UIButton btn_share;
	public UIButton btn_close;
	public UILabel lb_reward;
    public override string GetUIName() {
        return UIName;
    }

    protected override void Init() {
        InitMediator(new UICaptureMediator(this));
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }
    public override void RefreshUI()
    {
        GameManager.GetSingleton().SendNotification("UICapture_RefreshUI");

    }
}
