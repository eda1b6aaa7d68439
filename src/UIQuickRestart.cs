/*
 * Quick restart dialog whose price and rewards are drawn by UIQuickRestartMediator in response to
 * the notifications below.
 */
using UnityEngine;

public class UIQuickRestart : UIDialogBase {
	public const string UIName="UIQuickRestart";

	public UICostItem price;
	public UIButton btn_close;
	public UIButton btn_confirm;
	public UITable table_reward;
	public GameObject obj_rewarditem;
	
	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UIQuickRestartMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	public override void RefreshUI ()
	{
		// The payload is startItemUse + 1; for example, it is 2 when startItemUse is 1.
		GameManager.GetSingleton ().SendNotification ("UIQuickRestart_RefreseUI",LevelManager.Instance.startItemUse+1);
	}
	
	protected override void OnPlayCloseAnimEnd ()
	{
		base.OnPlayCloseAnimEnd ();
		// Sent with the value true once the close animation has finished.
		GameManager.GetSingleton().SendNotification("UIQuickRestart_AnimEnd",true);
	}
}
