/*
 * Newbie task panel whose mission and reward tables, progress label and buttons are handled by
 * UINewbieTaskMediator; RefreshUI asks it to redraw through the UINewbieTask_RefreshUI
 * notification.
 */
using UnityEngine;

public class UINewbieTask : UIPanelBase {
	public const string UIName="UINewbieTask";

	public UITable table_mission;
	public UITable table_reward;
	public UIButton btn_close;
	public UIButton btn_getReward;
	public UILabel lb_progress;
	public GameObject obj_reward;
	public GameObject obj_task;

	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UINewbieTaskMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}

	public override void RefreshUI ()
	{
		GameManager.GetSingleton ().SendNotification ("UINewbieTask_RefreshUI");
	}
}
