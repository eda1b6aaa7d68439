/*
 * Mediator for the tips dialog. Its button closes the dialog, clears the level restart flag and
 * moves the game into the state that finishes the cottage level.
 */
using PureMVC.Interfaces;
using UnityEngine;

public class UITipsMediator : BaseCommMediator<UITips>
{
	public new const string NAME = "UIEntryMediator";

	public class Notify
	{
		public const string Notify_RefreshUI = "UITips_RefreshUI";
	}

	public UITipsMediator (UITips ui): base(NAME, ui)
	{
		EventDelegate.Add (ui.btn_enter.onClick, OnClickEnter);
	}

	protected override void AddNotifies()
	{
		AddNotifies<Notify> ();
    }

    public override void HandleNotification(INotification notification) {
        switch(notification.Name) {
            case Notify.Notify_RefreshUI:
                RefreshUI();
                break;
        }
    }

    void RefreshUI() {      
    }

    void OnClickEnter() {
      // Closes first and then sets the flags, so the level's next state starts with this dialog
      // already asked to close.
      UIPanelManager.Instance.CloseUI(getUI.GetUIName());
      LevelManager.Instance.levelRestart = false;
      LevelManager.Instance.gameStatus = GameState.WaitForFinishCottage;
    }


}
