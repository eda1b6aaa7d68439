/*
 * Confirmation dialog that shows one UIPet with OK and close buttons, all handled by
 * UIPetEquipConfirmMediator.
 */
using UnityEngine;

public class UIPetEquipConfirm : UIDialogBase {
	public const string UIName="UIPetEquipConfirm";
	
	public UIButton btn_close;
	public UIButton btn_ok;
	public UIPet pet;

	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UIPetEquipConfirmMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
}
