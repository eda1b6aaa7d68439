/*
 * Options dialog with music, sound effect, autolock, feedback, rate, bug, supply and rename
 * controls, plus an id input and a table. UIOptionMediator wires all of them, and RefreshUI only
 * forwards UIOption_RefreshUI so the mediator can update the labels.
 */
using UnityEngine;

public class UIOption : UIDialogBase {
	public const string UIName="UIOption";
	
	public UIButton btn_music;
	public UIButton btn_sfx;
	public UIButton btn_feedback;
	public UIButton btn_rate;
	public UIButton btn_bug;
	public UIButton btn_close;
	public UIButton btn_autolock;
	public UILabel lb_music;
	public UILabel lb_sfx;
	public UILabel lb_autolock;
	public UIButton btn_supply;

	public UIInput input_id;
	public UITable table;

	public UIButton btn_changename;
	public UILabel lb_playerName;

	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UIOptionMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}

	public override void RefreshUI ()
	{
		GameManager.GetSingleton ().SendNotification ("UIOption_RefreshUI");
	}
}
