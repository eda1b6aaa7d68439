/*
 * Power recovery dialog. Its cost items and its free-use, full, unlimited and ad widgets are
 * exposed to UIPowerRecoverMediator, which decides what to show.
 */
using UnityEngine;

public class UIPowerRecover : UIDialogBase {
	public const string UIName="UIPowerRecover";
	
	public UICostItem item;
	public UICostItem price;
	public UIButton btn_close;
	public UIButton btn_confirm;
	public UILabel lb_freeLeftTitle;
	public UILabel lb_freeLeft;
	public UITable table_time;
	public GameObject obj_icon;
	public UIButton btn_fullOK;
	public GameObject obj_fulltitle;
	public GameObject obj_unlimited;
	public GameObject obj_powerplus;
	public UILabel lb_unlimitedDesc;
	public UILabel lb_unlimitedleft;

	public GameObject obj_ad;
	public UIButton btn_Ad;
	public UILabel lb_ad;
	public UITable table_button;

	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UIPowerRecoverMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	public override void RefreshUI ()
	{
		// The notification is spelled UIPowerRecover_RefreseUI, and the mediator must listen for
		// exactly this string.
		GameManager.GetSingleton ().SendNotification ("UIPowerRecover_RefreseUI");
	}
}
