/*
 * Entry screen with an enter button, a loading object and labels, and a tap-to-start label; the
 * mediator built in Init does all the work.
 */
using UnityEngine;

public class UIEntry : UIDialogBase
{
	public const string UIName = "UIEntry";
	public UIButton btn_enter;
	public GameObject obj_loading;
	public UILabel lb_loading;
	public UILabel lb_tapStart;

	public override string GetUIName()
	{
		return UIName;
	}

	protected override void Init()
	{
		InitMediator(new UIEntryMediator(this));
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

    void gotoLoading()
    {
    }
}
