using UnityEngine;

// The tutorial's panel: GuideChecker opens it when a guide step starts. It shows while a step runs,
// and its tap ends the step's dialog and goes on to the next step.
public class UIGuideCenter : UIDialogBase
{
	public const string UIName = "UIGuideCenter";
	public UILabel lb_tip;
	public UIButton btn_next;

	public override string GetUIName()
	{
		return UIName;
	}

	protected override void Init()
	{
		InitMediator(new UIGuideCenterMediator(this));
	}

	public override void RefreshUI()
	{
		GameManager.GetSingleton().SendNotification(UIGuideCenterMediator.Notify.Notify_RefreshUI);
	}
}
