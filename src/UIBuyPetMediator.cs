/*
 * Runs the pet skill dialog. A refresh loads the pet's template and shows its description, plus
 * either a gold price or a plain label depending on the pet's skill points. Confirm spends one
 * skill, buying it with gold first when the pet has no points, and then sets the pet to work.
 */
using System;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

public class UIBuyPetMediator : BaseCommMediator<UIBuyPet>
{
    public const string NAME = "UIBuyPetMediator";
    /// <summary>
    /// Spine model instance shown in trans_pet. It is created on the first refresh only, so later
    /// refreshes with another petId keep this model.
    /// </summary>
    private GameObject petObj;
    private UNetPkg.PetTemplate template;
    public UIBuyPetMediator(UIBuyPet ui) : base(NAME,ui)
    {
        EventDelegate.Add(ui.btn_confirm.onClick, OnConfirm);
        EventDelegate.Add(ui.btn_close.onClick, OnClose);
    }

    public class Notify
    {
        public const string Notify_RefreshUI = "UIBuyPet_RefreseUI";
    }

    protected override void AddNotifies()
    {
        AddNotifies<Notify>();
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                RefreshUI((int)notification.Body);
                break;
        }
    }

    private void RefreshUI(int petId)
    {
        BasicPet petUnit = ProxyManager.petProxy.FindPet(petId);
        template = ProxyManager.petTemplateProxy.GetTemplateById(petId);
        //创建宠物出来
        if (petObj == null)
        {
            // Loads the prefab named by the template icon from Resources/Prefabs/Spine; the
            // instance must carry UIElement, AnimationController and Pet2D components.
            GameObject pet = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Spine/" + template.icon)) as GameObject;
            pet.transform.SetParent(viewUI.trans_pet);
            pet.transform.localScale = Vector3.one;
            pet.transform.localPosition = Vector3.zero;
            pet.GetComponent<UIElement>().parentWiget = viewUI.sp_bg;
            pet.GetComponent<UIElement>().isForward = true;
            petObj = pet;

            viewUI.sa.controller = pet.GetComponent<AnimationController>();
            pet.GetComponent<Pet2D>().SetAnim(Pet2D_State.UI);
        }

        viewUI.lb_desc.text = Utility.GetString(template.des);
        if(petUnit.skillPoints <= 0)
        {
            viewUI.price.SetCost(PriceType.Gold, petUnit.SkillPrice);
        }
        else
        {
            viewUI.price.lb_cost.text = Utility.GetString(12);
        }
    }

    private void OnConfirm()
    {
        BasicPet petUnit = ProxyManager.petProxy.FindPet(template.id);

        // With points left, no gold is needed; with none, a player short of gold is sent to the
        // shop and nothing else happens.
        if (petUnit.skillPoints <= 0)
        {
            if (!ProxyManager.playerProxy.HasEnoughGold(petUnit.SkillPrice))
            {
                UIPanelManager.Instance.OpenUI("UIShop");
                return;
            }
        }
        AudioManager.Instance.PlayConfirm();
        if (petUnit.skillPoints <= 0)
        {
            ProxyManager.playerProxy.GoldChange(petUnit.SkillPrice, true);
            ProxyManager.petProxy.AddPetSkill(template.id, 1);
        }

        UIPanelManager.Instance.CloseUI(viewUI.GetUIName(), true);
        // Runs on both paths, so a paid confirm adds one skill and then removes one, while a
        // confirm with points only removes one.
        ProxyManager.petProxy.RemovePetSkill(petUnit.petId, 1);
        petUnit.Work();
    }

    private void OnClose()
    {
        UIPanelManager.Instance.CloseUI(viewUI.GetUIName(), true);
    }
}
