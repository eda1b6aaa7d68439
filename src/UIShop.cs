/*
 * Shop dialog that exposes pet and shop tables, an error label, and money and gem buttons to
 * UIShopMediator; RefreshUI forwards UIShop_RefreshUI.
 */
using UnityEngine;

public class UIShop : UIDialogBase {
	public const string UIName="UIShop";

	public UITable table_pet;
	public UIButton btn_close;
	public GameObject obj_shop;
	public UITable table_shop;
	public GameObject obj_error;
	public UILabel lb_error;

	public UIButton btn_money;
	public UIButton btn_gem;
	
	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UIShopMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	public override void RefreshUI ()
	{
		GameManager.GetSingleton ().SendNotification ("UIShop_RefreshUI");
	}
}
