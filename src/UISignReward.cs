/*
 * Sign-in reward dialog filled by UISignRewardMediator. The ends of its open and close animations
 * also drive the SignReward guide: Step3 once the dialog has opened and Step5 once it has closed.
 * In between, closing UIRewardGet moves the guide to Step4.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISignReward : UIDialogBase
{
	public const string UIName="UISignReward";
	
	public UIButton btn_close;
	public List<UISignRewardItem> list_Reward;
	public Transform trans_preview;
	public UITable table_preview;
	public GameObject obj_preview;
    public GameObject obj_effect;
    public UILabel lb_desc;
    public GameObject obj_canget;
    public GameObject obj_canget7;
	
	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UISignRewardMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	public override void RefreshUI ()
	{
		// Spelled UISginReward_RefreseUI; the mediator must listen for this exact name.
		GameManager.GetSingleton ().SendNotification ("UISginReward_RefreseUI");
	}

    protected override void OnPlayOpenAnimEnd()
    {
        base.OnPlayOpenAnimEnd();

        // Sent on every open, before the guide check, whether or not guides are available.
        GameManager.GetSingleton().SendNotification("UISginReward_RewardCanget");
        if (ProxyManager.guideDataProxy.GuideAvaliable && !ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.SignReward))
        {
            GuideChecker.GuideStepChecker(GuideType.SignReward, GuideStep.Step3, true);            
        }       
    }

    protected override void OnPlayCloseAnimEnd()
    {
        base.OnPlayCloseAnimEnd();
        // Uses the same guard as on open, so it is skipped once guides are off or SignReward has
        // been passed.
        if (ProxyManager.guideDataProxy.GuideAvaliable && !ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.SignReward))
        {
            GuideChecker.GuideStepChecker(GuideType.SignReward, GuideStep.Step5, true);          
        }       
    }
}
