/*
 * Reward dialog whose reward table and texts are filled by UIRewardGetMediator. Closing it
 * advances the SignReward guide, and UpdateToTop raises its panel depth.
 */
using UnityEngine;

public class UIRewardGet : UIDialogBase {
	public const string UIName="UIRewardGet";
	
	public UIButton btn_close;
	public UITable table_reward;
	public GameObject obj_rewarditem;
    public GameObject obj_gift;
    public GameObject obj_basket;
    public UILabel lb_title;
    public UILabel lb_desc;
	
	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UIRewardGetMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}

    protected override void OnPlayCloseAnimEnd()
    {
        base.OnPlayCloseAnimEnd();
        // Moves the SignReward guide to Step4, but only while guides are available and that guide
        // has not been passed.
        if (ProxyManager.guideDataProxy.GuideAvaliable && !ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.SignReward))
        {
            GuideChecker.GuideStepChecker(GuideType.SignReward, GuideStep.Step4, true);
        }
    }

    public void UpdateToTop() {
		// A fixed depth of 110 places this panel above panels with a lower depth.
		UpdatePanelDepth( 110);
	}
}
