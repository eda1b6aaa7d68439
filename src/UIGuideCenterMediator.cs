using PureMVC.Interfaces;

// The guide panel's mediator: "GuideNext" (the player did what the step asked, or tapped the dialog)
// completes the running step; when a step ends and nothing else starts one, its next step starts, or
// the panel closes after a guide's last step.
public class UIGuideCenterMediator : BaseCommMediator<UIGuideCenter>
{
	public class Notify
	{
		public const string Notify_RefreshUI = "UIGuideCenter_RefreshUI";
	}

	public const string NAME = "UIGuideCenterMediator";

	public UIGuideCenterMediator(UIGuideCenter ui) : base(NAME, ui)
	{
		EventDelegate.Add(ui.btn_next.onClick, OnNext);
	}

	protected override void AddNotifies()
	{
		AddNotifies<Notify>();
		AddNotify("GudieStart");
		AddNotify("GuideNext");
		AddNotify("GuideEnd");
	}

	public override void HandleNotification(INotification notification)
	{
		switch (notification.Name)
		{
			case Notify.Notify_RefreshUI:
			case "GudieStart":
				getUI.lb_tip.text = Utility.GetString(430);
				break;
			case "GuideNext":
				GuideInfo info = ProxyManager.guideDataProxy.ExecuteGuide;
				if (info != null)
				{
					GuideChecker.GuideStepChecker(info.guideType, info.guideStep);
				}
				break;
			case "GuideEnd":
				GuideInfo next = GuideDefine.GetGuideData((GuideInfo)notification.Body).NextInfo;
				UnityUtil.DelayFrameCall(1, getUI, () => {
					if (ProxyManager.guideDataProxy.ExecuteGuide != null)
						return;
					if (next == null || !GuideChecker.GuideStepChecker(next.guideType, next.guideStep, true))
						UIPanelManager.Instance.CloseUI(getUI.GetUIName());
				});
				break;
		}
	}

	void OnNext()
	{
		GameManager.GetSingleton().SendNotification("GuideDiaologOver");
		ProxyManager.guideDataProxy.GotoNext();
	}
}
