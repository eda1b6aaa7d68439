/*
 * Shows one prize item received through the refresh notification and, on confirm, uses it and
 * closes the panel. RefreshUI stores the prize id in lotteryId, so the refresh must come before
 * confirm.
 */
using PureMVC.Patterns;
using PureMVC.Interfaces;
using UnityEngine;
using UNet;
using UNetPkg;

public class UISkillReadyMediator : BaseCommMediator<UISkillReady>
{
    public new const string NAME = "UISkillReadyMediator";

    int lotteryId;

    public UISkillReadyMediator(UISkillReady ui)
        : base(NAME, ui)
    {
        EventDelegate.Add(ui.btn_confirm.onClick, OnConfirm);
    }

    protected override void AddNotifies()
    {
        AddNotifies<global::UISkillReadyMediator.Notify>();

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

    void RefreshUI(int prizeID)
    {
        lotteryId = prizeID;
        // The item is shown with a count of 0, so only the prize id matters here.
        getUI.skill.InitBagItemplate(lotteryId, 0, true);
    }

    void OnConfirm()
    {
        // A new BagItem carrying only the stored id is used; no existing bag entry is looked up.
        BagItem item = new BagItem();
        item.itemId = lotteryId;
        item.Use();
        UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);

    }

    public class Notify
    {
        public const string Notify_RefreshUI = "UISkillReady_RefreshUI";
    }
}
