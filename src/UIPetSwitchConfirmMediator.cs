/*
 * Registers the pet switch confirmation panel's refresh notification and routes it to RefreshUI
 * with the body cast to int; the constructor binds no button handlers.
 */
using UnityEngine;
using UNetPkg;

public class UIPetSwitchConfirmMediator : BaseCommMediator<UIPetSwitchConfirm>
{	
	#region CONST
	
	public const string NAME = "UIPetSwitchConfirmMediator";
	public class Notify
	{
		public const string Notify_RefreshUI = "UIPetSwitchConfirm_RefreshUI";
	}
	
	#endregion
	
	#region Constructor
	
	public UIPetSwitchConfirmMediator(UIPetSwitchConfirm ui)
		: base(NAME, ui)
	{
	}
	
	#endregion
	
	#region Override Base function
	
	protected override void AddNotifies()
	{
		this.AddNotifies<Notify>();
	}
	
	public override void HandleNotification(PureMVC.Interfaces.INotification notification)
	{
		switch (notification.Name)
		{
		case Notify.Notify_RefreshUI:
			// The sender must box an int; a null or other body type fails the cast before
			// RefreshUI runs.
			RefreshUI((int)notification.Body);
			break;
		}
	}
	
	#endregion
	
	#region Private functions
	
	private void RefreshUI(int prizeID)
	{

	}
	
	#endregion
}
