/*
 * Ranking panel that exposes a table, an item object, a time label and an info button to
 * UIRankMediator. RefreshUI forwards UIRankMediator_RefreshUI, a name that includes Mediator,
 * unlike most refresh notifications here.
 */
using UnityEngine;

public class UIRank : UIPanelBase {
    public const string UIName = "UIRank";

	public UITable table_rank;
	public UIButton btn_close;
	public GameObject obj_rank;
	public UILabel lb_timeleft;
	public UIButton btn_info;

	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UIRankMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	public override void RefreshUI ()
	{
		GameManager.GetSingleton ().SendNotification ("UIRankMediator_RefreshUI");
	}
}
