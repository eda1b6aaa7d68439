/*
 * Pet unlock dialog that exposes the icon, name and skill labels, a particle effect and a pet
 * transform to UIPetUnlockMediator; the view adds no behaviour of its own.
 */
using UnityEngine;

public class UIPetUnlock : UIDialogBase {
	public const string UIName="UIPetUnlock";

	public UIButton btn_ok;
	public UI2DSprite sp_icon;
	public UILabel lb_petname;
	public UILabel lb_skillname;
	public UILabel lb_skilldesc;
	public ParticleAdjust particleEffect;
	public GameObject obj_unlock;
	public Transform trans_pet;
	public UISpineAlpha sa;
	
	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UIPetUnlockMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
}
