/*
 * Mediator for a gem popup whose only control is a close button, which closes the panel through
 * UIPanelManager; a refresh notification calls RefreshUI.
 */
using UnityEngine;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using UNetPkg;

public class UIGemPopMediator :BaseCommMediator<UIGemPop> 
{

	public new const string NAME = "UIGemPopMediator";

	public class Notify
	{
		public const string Notify_RefreshUI = "UIGemPop_RefreshUI";
	}
	
	public UIGemPopMediator(UIGemPop ui) : base (NAME, ui)
	{
		EventDelegate.Add(ui.btn_close.onClick, OnClickEnter);
	}
	
	protected override void AddNotifies()
	{
		this.AddNotifies<Notify>();
	}
	
	public override void HandleNotification (INotification notification)
	{
		switch (notification.Name)
		{
		case Notify.Notify_RefreshUI:
			RefreshUI();
			break;
		}
	}
	
	private void RefreshUI()
	{
		
	}

	void OnClickEnter()
	{
		// Closes this panel by its own UI name.
		UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
	}
}
