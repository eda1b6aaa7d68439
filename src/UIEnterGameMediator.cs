/*
 * Runs the enter-game screen: the start button reads a level number from the input label, stores
 * it as the current cottage level, closes the screen and queues the loading state followed by the
 * game state. The refresh notification is received, but its handler does nothing.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

public class UIEnterGameMediator : BaseCommMediator<UIEnterGame>
{
    public class Notify
    {
        public const string Notify_RefreshUI = "UIEnterGame_RefreshUI";
    }

    public const string NAME = "UIEnterGameMediator";

    public UIEnterGameMediator(UIEnterGame ui)
        : base(NAME, ui)
    {
        EventDelegate.Add(ui.btn_start.onClick, new EventDelegate.Callback(OnStart));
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
                // The notification body must be a boxed int, or the cast throws.
                RefreshUI((int)notification.Body);
                break;
        }
    }

    void RefreshUI(int prizeID)
    {

    }

    private void OnStart()
    {
        int level;
        // Text that is not a number returns early and leaves the screen open.
        if (!int.TryParse(getUI.input_level.label.text, out level))
            return;
        ProxyManager.cottageProxy.Current = level;
        UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
        StateManager.Instance.SetNextState(GAME_STATE.GAME_STATE_LOADING, GAME_STATE.GAME_STATE_GAME);
    }
}
