/*
 * Level entry dialog with a level input field and a start button, driven entirely by the mediator
 * created in Init.
 */
using UnityEngine;

public class UIEnterGame : UIDialogBase
{
	public const string UIName = "UIEnterGame";
	public UIInput input_level;
	public UIButton btn_start;

    public override string GetUIName()
	{
		return UIName;
	}

	protected override void Init()
	{
		InitMediator(new UIEnterGameMediator(this));
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	void OnClickStart(GameObject o)
	{
	}
}
