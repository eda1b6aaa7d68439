/*
 * Lists the player's pets in a pooled grid and keeps each row's state in step with equip, unlock
 * and unequip notifications. RefreshUI walks the pet proxy's list in order, reusing rows by index
 * and cloning obj_pet for any extra pets; a locked pet gets a hidden row. Each state notification
 * looks up a row by pet id and changes only that row. OnRemove empties the pool and drops it.
 */
using System.Collections.Generic;
using UnityEngine;
using UNetPkg;

public class UIPetSelectMediator : BaseCommMediator<UIPetSelect>
{
	#region CONST
	
	public const string NAME = "UIPetSelectMediator";
	public class Notify
	{
		public const string Notify_RefreshUI = "UIPetSelect_RefreshUI";
	}
	
	#endregion

	#region private
	/// <summary>
	/// Rows in the same order as petProxy.pet.pets; rows past the pet count are left as they were.
	/// </summary>
	List<UIPet> uipets;

	#endregion

	#region Constructor
	
	public UIPetSelectMediator(UIPetSelect ui)
		: base(NAME, ui)
	{
		uipets = new List<UIPet>();
		EventDelegate.Add(ui.btn_close.onClick, OnClose);
	}
	
	#endregion
	
	#region Override Base function
	
	protected override void AddNotifies()
	{
		this.AddNotifies<Notify>();
		AddNotify("PetEquipped");
		AddNotify("PetUnlocked");
		AddNotify("PetUnEquipped");
	}
	
	public override void HandleNotification(PureMVC.Interfaces.INotification notification)
	{
		switch (notification.Name)
		{
		case Notify.Notify_RefreshUI:
			RefreshUI();
			break;
		case "PetEquipped":
			// The body is the pet id; a pet that has no row yet is ignored.
			UIPet petEquip = uipets.Find(x => x.petid == (int)notification.Body);
			if ( petEquip != null )
			{
				petEquip.ProcessState(PET_STATE.EQUIP);
			}
			break;
		case "PetUnlocked":
			UIPet petUnlock = uipets.Find(x => x.petid == (int)notification.Body);
			if ( petUnlock != null )
			{
				// A newly unlocked pet is shown in the unequipped state.
				petUnlock.ProcessState(PET_STATE.UNEQUIP);
			}
			break;
		case "PetUnEquipped":
			UIPet pet = uipets.Find(x => x.petid == (int)notification.Body);
			if (pet != null)
			{
				pet.ProcessState(PET_STATE.UNEQUIP);
			}
			break;
		}
	}
	
	#endregion
	
	#region Private functions

	private void RefreshUI()
	{
		InitPets();
	}

	private void InitPets()
	{
		List<BasicPet> pets = ProxyManager.petProxy.pet.pets;

		for (int i=0;i<pets.Count;i++)
		{
			if (i<uipets.Count)
			{
				uipets[i].InitPet(pets[i], false);
				// A locked pet keeps its row in the pool, hidden, so the rows stay aligned with
				// the pet list.
				uipets[i].gameObject.SetActive(!pets[i].IsOnState(PET_STATE.LOCK));
			}
			else
			{
				UIPet item = UnityUtil.CreateObject<UIPet>(getUI.obj_pet, getUI.table_pet.transform, true);
				item.gameObject.SetActive(!pets[i].IsOnState(PET_STATE.LOCK));
				item.InitPet(pets[i], false);
				uipets.Add(item);
			}
		}

		getUI.table_pet.repositionNow = true;
	}

	private void OnClose()
	{
		UIPanelManager.Instance.CloseUI(this.getUI.GetUIName());
	}

	private void OnPetUnlock(object o)
	{
	}

	public override void OnRemove()
	{
		uipets.Clear();
		uipets = null;
	}

	#endregion
}
