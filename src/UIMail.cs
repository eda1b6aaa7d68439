/*
 * Mail panel that exposes a table, a close button and an item object to UIMailMediator; RefreshUI
 * only forwards a refresh notification to that mediator.
 */
using UnityEngine;

public class UIMail : UIPanelBase {
	public const string UIName="UIMail";
	
	public UITable table_mail;
	public UIButton btn_close;
	public GameObject obj_mail;
	
	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UIMailMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	public override void RefreshUI ()
	{
		GameManager.GetSingleton ().SendNotification ("UIMail_RefreshUI");
	}
}
