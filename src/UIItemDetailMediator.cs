/*
 * Mediator for an item detail panel: a refresh notification carries a prize id, which is stored
 * and shown through the skill item template, and the confirm button closes the panel.
 */
using UnityEngine;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using UNetPkg;

public class UIItemDetailMediator :BaseCommMediator<UIItemDetail> 
{

	public new const string NAME = "UIItemDetailMediator";
	
	public class Notify
	{
		public const string Notify_RefreshUI = "UIItemDetail_RefreshUI";
	}
	
	private int lotteryId;
	
	public UIItemDetailMediator(UIItemDetail ui) : base (NAME, ui)
	{
		EventDelegate.Add (ui.btn_confirm.onClick, OnConfirm);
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
			// The body must be a boxed int; a body of any other type makes this cast throw.
			RefreshUI((int)notification.Body);
			break;
		}
	}
	
	private void RefreshUI(int prizeID)
	{
		lotteryId = prizeID;
		getUI.skill.InitBagItemplate(lotteryId, 0, true);
	}
	
	private void OnConfirm()
	{
		UIPanelManager.Instance.CloseUI(getUI.GetUIName(),false);
	}
}
