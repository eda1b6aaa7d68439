/*
 * Backs the options panel, where each button toggles a player setting or opens another panel, and
 * RefreshUI repaints the labels from the player proxy. The music, sound and auto-lock toggles flip
 * the flag on the player data first, then apply it to the audio manager or the screen sleep
 * timeout, then repaint only their own label. A refresh also runs on a player name change and
 * fills the id input with the device identifier.
 */
using UnityEngine;
using UNetPkg;

public class UIOptionMediator : BaseCommMediator<UIOption> 
{	
	#region CONST
	
	public const string NAME = "UIOptionMediator";
	public class Notify
	{
		public const string Notify_RefreshUI = "UIOption_RefreshUI";
	}
	
	#endregion
	
	#region Constructor
	
	public UIOptionMediator(UIOption ui)
		: base(NAME, ui)
	{
		// close button
		EventDelegate.Add(ui.btn_close.onClick, OnClose);
		EventDelegate.Add(ui.btn_music.onClick, OnClickMusic);
		EventDelegate.Add(ui.btn_sfx.onClick, OnClickSfx);
		EventDelegate.Add(ui.btn_feedback.onClick, OnClickFeedback);
		EventDelegate.Add(ui.btn_rate.onClick, OnClickRate);
		EventDelegate.Add(ui.btn_bug.onClick, OnClickBug);
		EventDelegate.Add(ui.btn_autolock.onClick, OnClickAutoLock);
		EventDelegate.Add(ui.btn_supply.onClick, OnSupply);
        EventDelegate.Add(ui.btn_changename.onClick, OnChangeName);
    }

    #endregion

    #region Override Base function

    protected override void AddNotifies()
	{
		this.AddNotifies<Notify>();
		AddNotify("PlayerNameChange");
	}

	public override void HandleNotification(PureMVC.Interfaces.INotification notification)
	{
		switch (notification.Name)
		{
		case Notify.Notify_RefreshUI:
			RefreshUI();
			break;
        case "PlayerNameChange":
            RefreshUI();
            break;
        }
	}
	
	#endregion
	
	#region Private functions
	
	private void RefreshUI()
	{
        getUI.lb_playerName.text = ProxyManager.playerProxy.playerName;
        getUI.lb_music.formatText( ProxyManager.playerProxy.player.musicOn ? "ON" : "OFF" );
		getUI.lb_sfx.formatText( ProxyManager.playerProxy.player.sfxOn ? "ON" : "OFF" );
		getUI.lb_autolock.formatText( ProxyManager.playerProxy.player.autoLockOn ? "ON" : "OFF" );
		// The device identifier is written into input_id on each refresh; OnSupply shows that
		// field and hides the supply button.
		getUI.input_id.value = SystemInfo.deviceUniqueIdentifier;
	}
	
	private void OnClose()
	{
		UIPanelManager.Instance.CloseUI(getUI.GetUIName());
	}

	private void OnClickMusic()
	{
		// The flag is flipped before the audio call, so SwitchBGM receives the new value.
		ProxyManager.playerProxy.player.musicOn = !ProxyManager.playerProxy.player.musicOn;
		AudioManager.Instance.SwitchBGM(ProxyManager.playerProxy.player.musicOn);
		getUI.lb_music.formatText( ProxyManager.playerProxy.player.musicOn ? "ON" : "OFF" );
		AudioManager.Instance.PlayConfirm();
	}

	private void OnClickSfx()
	{
		ProxyManager.playerProxy.player.sfxOn = !ProxyManager.playerProxy.player.sfxOn;
		AudioManager.Instance.SwitchSFX(ProxyManager.playerProxy.player.sfxOn);
		getUI.lb_sfx.formatText( ProxyManager.playerProxy.player.sfxOn ? "ON" : "OFF" );
		AudioManager.Instance.PlayConfirm();
	}

	private void OnClickFeedback()
	{
		AudioManager.Instance.PlayConfirm();
		UIPanelManager.Instance.OpenUI("UIEnterGame");
	}

	private void OnClickRate()
	{
		string url = string.Empty;
		url = string.Format("market://details?id={0}", "com.example.app");
		Application.OpenURL(url);

		AudioManager.Instance.PlayConfirm();
	}

	private void OnClickBug()
	{
		// Deletes every key the app stored in PlayerPrefs, then plays the confirm sound.
		PlayerPrefs.DeleteAll();
		AudioManager.Instance.PlayConfirm();
	}

	private void OnClickAutoLock()
	{
		ProxyManager.playerProxy.player.autoLockOn = !ProxyManager.playerProxy.player.autoLockOn;

		// With auto-lock on, the sleep timeout goes back to the system setting; with it off, the
		// screen never sleeps.
		if (ProxyManager.playerProxy.player.autoLockOn)
		{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}
		else
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}

		getUI.lb_autolock.formatText( ProxyManager.playerProxy.player.autoLockOn ? "ON" : "OFF" );
		AudioManager.Instance.PlayConfirm();
	}
	
	private void OnSupply()
	{
		getUI.btn_supply.gameObject.SetActive(false);
		getUI.input_id.gameObject.SetActive(true);
		// The table is repositioned because one child was hidden and another shown.
		getUI.table.repositionNow = true;
	}

    private void OnChangeName()
    {
        UIPanelManager.Instance.OpenUI("UIChangeName");
    }
}
#endregion
