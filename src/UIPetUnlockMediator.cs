/*
 * Presents a newly unlocked pet. The refresh body is a pet id whose template fills the name and
 * skill labels, and whose Spine prefab is loaded under trans_pet playing its UI animation. An
 * unlock notification reveals obj_unlock, and either the OK button or the end of a guide closes
 * the panel.
 */
using UnityEngine;
using UNetPkg;

public class UIPetUnlockMediator : BaseCommMediator<UIPetUnlock>
{	
	#region CONST
	
	public const string NAME = "UIPetUnlockMediator";
	public class Notify
	{
		public const string Notify_RefreshUI = "UIPetUnlock_RefreshUI";
		public const string Nofify_Unlock = "Pet_unlock";
	}
	
	#endregion
	
	#region Constructor
	
	public UIPetUnlockMediator(UIPetUnlock ui)
		: base(NAME, ui)
	{
		EventDelegate.Add(ui.btn_ok.onClick, OnClickOK);
	}
	
	#endregion
	
	#region Override Base function
	
	protected override void AddNotifies()
	{
		this.AddNotifies<Notify>();
		AddNotify("GuideEnd");
	}
	
	public override void HandleNotification(PureMVC.Interfaces.INotification notification)
	{
		switch (notification.Name)
		{
		case Notify.Notify_RefreshUI:
			RefreshUI((int)notification.Body);
			break;

		case Notify.Nofify_Unlock:
			getUI.obj_unlock.SetActive(true);
			break;
		case "GuideEnd":
			// Closes with false as the second argument, the same call the OK button makes.
			UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
			break;
		}
	}
	
	#endregion
	
	#region Private functions
	
	private void RefreshUI(int petId)
	{
		PetTemplate template = ProxyManager.petTemplateProxy.GetTemplateById( petId );
        // The prefab is parented to trans_pet with zero offset and unit scale, then clipped by
        // m_objMask's widget and drawn forward.
        GameObject pet = Object.Instantiate(Resources.Load("Prefabs/Spine/" + template.icon)) as GameObject;
        pet.transform.SetParent(getUI.trans_pet);
        pet.transform.localScale = Vector3.one;
        pet.transform.localPosition = Vector3.zero;
        pet.GetComponent<UIElement>().parentWiget = getUI.m_objMask.GetComponent<UIWidget>();
        pet.GetComponent<UIElement>().isForward = true;
        // The new model's animation controller drives getUI.sa, and only afterwards is the Pet2D
        // state set to UI.
        getUI.sa.controller = pet.GetComponent<AnimationController>();
        pet.GetComponent<Pet2D>().SetAnim(Pet2D_State.UI);
        getUI.lb_petname.text = Utility.GetString(template.name);
		getUI.lb_skillname.text = Utility.GetString(template.skill_name);
		getUI.lb_skilldesc.text = Utility.GetString(template.des);
	}
	
	private void OnClickOK()
	{
		AudioManager.Instance.PlayConfirm();
		UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
	}
	
	#endregion
}
