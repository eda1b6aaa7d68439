/*
 * Language selection dialog whose six buttons are wired by UILanguageMediator; it sends no refresh
 * notification, so RefreshUI does nothing.
 */
using UnityEngine;

public class UILanguage : UIDialogBase {
	public const string UIName="UILanguage";
	
	public UIButton btn_en;
	public UIButton btn_ge;
	public UIButton btn_sp;
	public UIButton btn_pu;
	public UIButton btn_fr;
	public UIButton btn_cn;
	
	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UILanguageMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	public override void RefreshUI ()
	{
	}
}
