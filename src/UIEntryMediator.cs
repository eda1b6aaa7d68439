/// <summary>
/// Drives the entry screen: it puts the screen into normal or reset mode when notified, fills its
/// labels with localized strings, and handles a single press of the enter button. A RefreshUI
/// notification selects normal mode and a Reset notification selects reset mode. The mode decides
/// whether that press moves the login state toward town or ends the reset state.
/// </summary>
public class UIEntryMediator : BaseCommMediator<UIEntry>
{
    public new const string NAME = "UIEntryMediator";

    /// <summary>
    /// Set on the first handled press and never cleared in this class, so any later press returns
    /// early even if the mode changes afterwards.
    /// </summary>
    bool isenter;
    /// <summary>
    /// True after Notify_Reset and false after Notify_RefreshUI; OnClickEnter reads it to choose
    /// which state machine to advance.
    /// </summary>
    bool isreset;

    public UIEntryMediator(UIEntry ui)
       : base(UIEntryMediator.NAME, ui)
    {
        EventDelegate.Add(ui.btn_enter.onClick, OnClickEnter);
    }

    protected override void AddNotifies()
    {
        this.AddNotifies<Notify>();
        AddNotify("CheckOver");
        AddNotify("ScenseLoad");
        AddNotify("LanguageChange");
    }

    public override void HandleNotification(PureMVC.Interfaces.INotification notification)
    {
        switch (notification.Name)
        {
            case UIEntryMediator.Notify.Notify_RefreshUI:
                {
                    // Clearing the flag here means a refresh that arrives after a reset switches
                    // the next press back to the login path.
                    isreset = false;
                    RefreshUI();
                }
                break;
            case "CheckOver":
                {
                }
                break;
            case "ScenseLoad":
                {
                }
                break;
            case "LanguageChange":
                {
                    getUI.lb_loading.text = Utility.GetString(0);
                    getUI.lb_tapStart.text = Utility.GetString(6);
                }
                break;

            case UIEntryMediator.Notify.Notify_Reset:
                {
                    isreset = true;
                    getUI.lb_loading.text = Utility.GetString(397);
                    getUI.lb_tapStart.text = Utility.GetString(430);
                    getUI.obj_loading.gameObject.SetActive(false);
                    getUI.btn_enter.gameObject.SetActive(true);
                }
                break;

            case UIEntryMediator.Notify.Notify_SplashEntry:
                {
                }
                break;
        }
    }

    private void RefreshUI()
    {
        AudioManager.Instance.ChangeBgMusic(BGMusicType.BGMusicType_Home);

        getUI.lb_loading.text = Utility.GetString(0);
        getUI.lb_tapStart.text = Utility.GetString(6);
        getUI.obj_loading.SetActive(false);
        getUI.btn_enter.gameObject.SetActive(true);
        TimeManager.Instance.CheckUpdate();
    }

    void OnClickEnter()
    {
        AnalyticsManager.Instance.NewOnlyOnceDesignEvent("SplashClick");

        // Both branches share the same guard, confirm sound and button hiding; they differ only in
        // which state machine is advanced.
        if (isreset)
        {
            if (isenter)
            {
                return;
            }
            // The flag is set and the button hidden before the state change, so a repeated click
            // during the transition does nothing.
            isenter = true;
            AudioManager.Instance.PlayConfirm();
            getUI.btn_enter.gameObject.SetActive(false);
            StateReset.SetResetState(EResettate.E_End);
        }
        else
        {
            if (isenter)
            {
                return;
            }
            isenter = true;
            AudioManager.Instance.PlayConfirm();
            getUI.btn_enter.gameObject.SetActive(false);
            StateLogo.SetLoginState(ELoginState.E_ReadyToTown);
        }
    }

    /// <summary>
    /// String names that HandleNotification matches in its switch.
    /// </summary>
    public class Notify
    {
        public const string Notify_RefreshUI = "UIEntry_RefreshUI";
        public const string Notify_Reset = "UIEntry_Notify_Reset";
        public const string Notify_SplashEntry = "Notify_SplashEntry";
    }
}
