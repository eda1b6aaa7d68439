/*
 * Shows one pet's details: its name, skill text, gold price and a live Spine model parented under
 * trans_pet. A refresh notification carries the pet id, and the model is rebuilt only when that id
 * differs from the last one shown.
 */
using UnityEngine;
using UNetPkg;

public class UIPetDetailMediator : BaseCommMediator<UIPetDetail>
{
	#region CONST
	
	public const string NAME = "UIPetDetailMediator";
	public class Notify
	{
		public const string Notify_RefreshUI = "UIPetDetail_RefreshUI";
	}
	
	#endregion

	#region Private event variable

	/// <summary>
	/// Id of the pet on display. It is set to -1 when notifications are registered, so the first
	/// refresh always builds a model.
	/// </summary>
	int curPet;
	
	#endregion
	
	#region Constructor
	
	public UIPetDetailMediator(UIPetDetail ui)
		: base(NAME, ui)
	{
		EventDelegate.Add(ui.btn_close.onClick, OnClose);
	}
	
	#endregion
	
	#region Override Base function
	
	protected override void AddNotifies()
	{
		this.AddNotifies<Notify>();
		curPet = -1;
	}
	
	public override void HandleNotification(PureMVC.Interfaces.INotification notification)
	{
		switch (notification.Name)
		{
		case Notify.Notify_RefreshUI:
			RefreshUI((int)notification.Body);
			break;
		}
	}
	
	#endregion
	
	#region Private functions

	private void RefreshUI(int petid)
	{
		// Prevent update with same ui.
		if (curPet == petid)
		{
			return;
		}

		// Prevent new Spine resource produces duplicate.
		if ( getUI.pet != null )
		{
			// The old model is destroyed before the new one loads, so two models never stack under
			// trans_pet.
			Object.Destroy(getUI.pet.gameObject);
		}

		PetTemplate temp = ProxyManager.petTemplateProxy.GetTemplateById( petid );

		getUI.lb_petname.text = Utility.GetString(temp.name);
		getUI.lb_skillname.text = Utility.GetString(temp.skill_name);
		getUI.lb_skilldesc.text = Utility.GetString(temp.des);
		getUI.cost.SetCost( PriceType.Gold, temp.price );
		// The prefab path is Prefabs/Spine/ followed by the template's icon name, loaded through
		// Resources.
		GameObject pet = Object.Instantiate( Resources.Load( "Prefabs/Spine/" + temp.icon ) ) as GameObject;
		pet.transform.SetParent( getUI.trans_pet );
        pet.transform.localPosition = Vector3.zero;
        pet.transform.localScale = Vector3.one;

        Pet2D pet2d = pet.GetComponent<Pet2D>();
		getUI.pet = pet2d;
		getUI.pet.GetComponent<UIElement>().parentWiget = getUI.sp_bg;
        getUI.pet.SetAnim( Pet2D_State.Idle );
		getUI.sa.controller = pet2d.controller;
		// The id is recorded only after the model is built, so the skip check above compares
		// against a fully shown pet.
		curPet = petid;
	}
	
	private void OnClose()
	{
		UIPanelManager.Instance.CloseUI(getUI.GetUIName());
	}
	#endregion
}
