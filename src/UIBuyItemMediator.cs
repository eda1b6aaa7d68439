/*
 * Runs the buy-item dialog: a refresh shows the item template for an id and its gold price.
 * Confirm charges the gold, adds the template's pile to the bag, closes the panel and logs a gold
 * sink event; a player without enough gold is sent to the shop instead. bSuccess records whether
 * this opening ended in a purchase, so the AnimClose notification can call LevelManager.UseTool.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using GameAnalyticsSDK;

public class UIBuyItemMediator : BaseCommMediator<UIBuyItem>
{
    public const string NAME = "UIBuyItemMediator";
    private UNetPkg.ItemTemplate template;
    /// <summary>
    /// Reset on each refresh and set only by a completed purchase.
    /// </summary>
    private bool bSuccess;
    public UIBuyItemMediator(UIBuyItem ui):base(NAME,ui)
    {
        EventDelegate.Add(ui.btn_confirm.onClick, OnConfirm);
        EventDelegate.Add(ui.btn_close.onClick, OnClose);
    }

    public class Notify
    {
        public const string Notify_RefreshUI = "UIBuyItem_RefreseUI";
        public const string Notify_AnimClose = "UIBuyItem_AnimClose";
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
            case Notify.Notify_AnimClose:
                if (StateManager.Instance.GetCurrentGAMESTATE() == GAME_STATE.GAME_STATE_GAME)
                {
                    // The tool is used right away only in the game state, for template id 12, and
                    // after a purchase.
                    if (template.id == 12 && bSuccess)
                    {
                        LevelManager.Instance.UseTool();
                    }
                }
                break;
        }
    }

    private void RefreshUI(int itemid)
    {
        bSuccess = false;
        template = viewUI.item.InitBagItemplate(itemid, 0, false);
        viewUI.price.SetCost(PriceType.Gold, template.price);
    }

    private void OnConfirm()
    {
        // Clicks are ignored while the panel is playing an animation.
        if (viewUI.IsUIPlayingAnim())
        {
            return;
        }

        if (!ProxyManager.playerProxy.HasEnoughGold(template.price))
        {
            UIPanelManager.Instance.OpenUI("UIShop");
        }
        else
        {
            // Set before the close request, so AnimClose handling that follows sees the purchase.
            bSuccess = true;
            AudioManager.Instance.PlayWavByName(SoundDefine.BUY_ITEM);
            ProxyManager.playerProxy.GoldChange(template.price, true);
            ProxyManager.bagProxy.AddBagItem(template.id, template.pile);

            UIPanelManager.Instance.CloseUI(viewUI.GetUIName(),true);
            AnalyticsManager.Instance.NewResourceEvent(GAResourceFlowType.Sink, "gold", template.price, "boost", template.id.ToString());
        }
    }

    private void OnClose()
    {
        UIPanelManager.Instance.CloseUI(viewUI.GetUIName(),true);
    }
}
