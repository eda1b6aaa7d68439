/*
 * Mediator for the language choice panel, with six buttons, one per language. Each handler loads
 * its language through LocalizationManager, closes the panel and calls StateLogo.GoOn to carry on.
 */
using UnityEngine;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using UNetPkg;

public class UILanguageMediator :BaseCommMediator<UILanguage> 
{

	public new const string NAME = "UILanguageMediator";

	/// <summary>
	/// Declares no notification names, and HandleNotification below ignores every notification.
	/// </summary>
	public class Notify
	{

	}

	public UILanguageMediator(UILanguage ui) : base (NAME, ui)
	{
		// The buttons map to English, French, German, Portuguese, Spanish and Chinese, in that
		// order.
		EventDelegate.Add(ui.btn_en.onClick, new EventDelegate.Callback(OnEn));
		EventDelegate.Add(ui.btn_fr.onClick, new EventDelegate.Callback(OnFR));
		EventDelegate.Add(ui.btn_ge.onClick, new EventDelegate.Callback(OnGE));
		EventDelegate.Add(ui.btn_pu.onClick, new EventDelegate.Callback(OnPU));
		EventDelegate.Add(ui.btn_sp.onClick, new EventDelegate.Callback(OnSP));
		EventDelegate.Add(ui.btn_cn.onClick, new EventDelegate.Callback(OnCN));
	}

	protected override void AddNotifies()
	{
		this.AddNotifies<Notify>();
	}

	public override void HandleNotification (INotification notification)
	{
	}
	
	/// <summary>
	/// Every handler loads the language before it closes the panel and calls StateLogo.GoOn, so the
	/// new localization is already loaded when the flow continues.
	/// </summary>
	private void OnEn()
	{
		LocalizationManager.Instance.LoadLocalization(SystemLanguage.English);
		UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
		StateLogo.GoOn();
	}

	private void OnFR()
	{
		LocalizationManager.Instance.LoadLocalization(SystemLanguage.French);
		UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
		StateLogo.GoOn();
	}

	private void OnGE()
	{
		LocalizationManager.Instance.LoadLocalization(SystemLanguage.German);
		UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
		StateLogo.GoOn();
	}

	private void OnPU()
	{
		LocalizationManager.Instance.LoadLocalization(SystemLanguage.Portuguese);
		UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
		StateLogo.GoOn();
	}

	private void OnSP()
	{
		LocalizationManager.Instance.LoadLocalization(SystemLanguage.Spanish);
		UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
		StateLogo.GoOn();
	}

	private void OnCN()
	{
		// Passes SystemLanguage.Chinese, not ChineseSimplified or ChineseTraditional.
		LocalizationManager.Instance.LoadLocalization(SystemLanguage.Chinese);
		UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
		StateLogo.GoOn();
	}
}
