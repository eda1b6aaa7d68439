/*
 * Ranking info panel with a time-left label and close, OK and join buttons, handled by
 * UIRankInfoMediator; RefreshUI forwards UIRankInfoMediator_RefreshUI.
 */
using UnityEngine;

public class UIRankInfo : UIPanelBase {
	public const string UIName="UIRankInfo";

	public UILabel lb_timeleft;
	public UIButton btn_close;
	public UIButton btn_ok;
	public UIButton btn_join;
	
	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UIRankInfoMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	public override void RefreshUI ()
	{
		GameManager.GetSingleton ().SendNotification ("UIRankInfoMediator_RefreshUI");
	}
}
