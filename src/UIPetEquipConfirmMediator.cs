/*
 * Registers the pet equip confirmation panel's refresh notification and forwards its body, which
 * must be a boxed int, to RefreshUI.
 */
using UnityEngine;
using UNetPkg;

public class UIPetEquipConfirmMediator : BaseCommMediator<UIPetEquipConfirm> 
{	
	#region CONST
	
	public const string NAME = "UIPetEquipConfirmMediator";
	public class Notify
	{
		public const string Notify_RefreshUI = "UIPetEquipConfirm_RefreshUI";
	}
	
	#endregion
	
	#region Constructor
	
	public UIPetEquipConfirmMediator(UIPetEquipConfirm ui)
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
			// A body that is not a boxed int throws an InvalidCastException here.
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
