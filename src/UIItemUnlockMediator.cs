/*
 * Mediator for the popup shown when a bag slot unlocks: a refresh shows the icon and localized
 * description of the matching item template, and confirming closes the panel and clears the bag
 * proxy's unlockPop flag.
 */
using UnityEngine;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using UNetPkg;

public class UIItemUnlockMediator :BaseCommMediator<UIItemUnlock> 
{

	public new const string NAME = "UIItemUnlockMediator";
	
	public class Notify
	{
		public const string Notify_RefreshUI = "UIItemUnlock_RefreseUI";
	}
	
	public UIItemUnlockMediator(UIItemUnlock ui) : base (NAME, ui)
	{
		EventDelegate.Add(ui.btn_confirm.onClick, OnConfirm);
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
		// The template id is one past unlockHole, so an unlockHole of 2 shows template 3.
		int id = ProxyManager.bagProxy.unlockHole + 1;
		ItemTemplate template =  ProxyManager.itemTemplateProxy.GetTemplateById(id);
		getUI.sp_icon.spriteName = template.icon;
		getUI.lb_desc.text = Utility.GetString(template.des);
	}

	private void OnConfirm()
	{
		UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
		ProxyManager.bagProxy.unlockPop = false;
	}

}
