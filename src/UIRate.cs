/*
 * Rating prompt dialog with go and cancel buttons and a label, all driven by UIRateMediator;
 * UIMain opens it by its UIName.
 */
using UnityEngine;

public class UIRate : UIDialogBase {
	public const string UIName="UIRate";
	

	public UIButton btn_go;
	public UIButton btn_cancel;
	public UILabel lb_rate;
	
	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UIRateMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	public override void RefreshUI ()
	{
		GameManager.GetSingleton ().SendNotification ("UIRate_RefreshUI");
	}
}
