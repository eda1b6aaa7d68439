/*
 * Pet detail dialog with name, skill and cost widgets and a Pet2D view. UIPetDetailMediator fills
 * it, and because RefreshUI is not overridden, the base behaviour applies.
 */
using UnityEngine;

public class UIPetDetail : UIDialogBase {
	public const string UIName="UIPetDetail";
	
	public UIButton btn_close;
	public UILabel lb_petname;
	public UILabel lb_skillname;
	public UICostItem cost;
	public UILabel lb_skilldesc;
	public Pet2D pet;
	public Transform trans_pet;
	public UISprite sp_bg;
	public UISpineAlpha sa;
	
	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UIPetDetailMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
}
