/*
 * Confirmation dialog that shows a source UIPet and a target UIPet, with OK and close buttons
 * handled by UIPetSwitchConfirmMediator.
 */
using UnityEngine;

public class UIPetSwitchConfirm : UIDialogBase {
	public const string UIName="UIPetSwitchConfirm";
	
	public UIButton btn_close;
	public UIButton btn_ok;
	public UIPet source;
	public UIPet target;

	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UIPetSwitchConfirmMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
}
