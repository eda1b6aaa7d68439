/*
 * Skill-ready panel with a title, a description, a skill item and a confirm button, all handled by
 * UISkillReadyMediator.
 */
using UnityEngine;

public class UISkillReady : UIPanelBase {
	public const string UIName="UISkillReady";

	public UILabel lb_title;
	public UILabel lb_desc;

	public UIItem skill;
	public UIButton btn_confirm;


	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UISkillReadyMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
}
