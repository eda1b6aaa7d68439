/*
 * Runs the opening story. NpcDialog notifications feed text to a typewriter, and the story
 * animation is paused and resumed by notifications and by taps, which count only once typing has
 * finished. When the animation ends, or a skip is requested, the login state moves to game start.
 * Both the natural end and the skip button set the Cinematic preference to 1.
 */
using UnityEngine;
using PureMVC.Interfaces;
using SOTS_Util;
using UnityEngine.Experimental.Director;

public class UILogoMediator : BaseCommMediator<UILogo>
{
	public class Notify
	{
		public const string Notify_RefreshUI = "UILogo_RefreshUI";
		public const string Notify_AnimOver = "UILogo_AnimOver";
		public const string Notify_NpcDialog = "UILogo_NpcDialog";
		public const string Notify_PauseAnim = "UILogo_PauseAnim";
		public const string Notify_ResumeAnim = "UILogo_ResumeAnim";
		public const string Notify_SkipAnim = "UILogo_SkipAnim";
	}

    public new const string NAME = "UILogoMediator";

	/// <summary>
	/// False from each new dialog line until the typewriter reports it is done; taps are ignored
	/// during that time.
	/// </summary>
	bool typeFinished;

	public UILogoMediator (UILogo ui) : base(NAME, ui)
	{
		EventDelegate.Add (ui.btn_block.onClick, OnClickBlock);
		EventDelegate.Add (ui.typer.onFinished, OnTypeFinish);
		EventDelegate.Add( ui.btn_skip.onClick,OnSkip );
		AudioManager.Instance.ChangeBgMusic(BGMusicType.BGMusicType_Story);
	}

	protected override void AddNotifies ()
	{
		this.AddNotifies<Notify>();
	}

	public override void HandleNotification (INotification notification)
	{
		switch(notification.Name)
		{
		case Notify.Notify_RefreshUI:
			RefreshUI ();
			break;
		case Notify.Notify_AnimOver:
			StateLogo.SetLoginState (ELoginState.E_GameStart);
			PlayerPrefs.SetInt( "Cinematic", 1 );
			PlayerPrefs.Save();
			AnalyticsManager.Instance.NewDesignEvent("StoryFinish");
			break;
		case Notify.Notify_PauseAnim:
			getUI.anim_story.speed = 0f;
			break;
		case Notify.Notify_ResumeAnim:
			getUI.anim_story.speed = 1f;
			break;
		case Notify.Notify_NpcDialog:
			// The body must be a string. Resetting the typer replays the line from its first
			// character.
			getUI.lb_npc.text = (string)notification.Body ;
			typeFinished = false;
			getUI.typer.ResetToBeginning();
			break;
		case Notify.Notify_SkipAnim:
			StateLogo.SetLoginState (ELoginState.E_GameStart);
			break;
		default:
			break;
		}
	}

	private void RefreshUI ()
	{
	}

	void OnClickBlock(){
		if (!typeFinished) {
			return;
		}			
		getUI.anim_story.speed = 1.0f;
	}

	void OnTypeFinish ()
	{
		typeFinished = true;
		getUI.anim_story.speed = 1.0f;
	}

	void OnSkip(){
		// Skipping stops and disables the animator, sets the typing speed to 0 and plays the mask
		// animation.
		getUI.anim_story.Stop();
		getUI.anim_story.enabled = false;
		getUI.typer.charsPerSecond = 0;
        getUI.anim_mask.gameObject.SetActive( true );
        getUI.anim_mask.Play();
        PlayerPrefs.SetInt("Cinematic", 1);
		AnalyticsManager.Instance.NewDesignEvent ("StorySkip");
    }
}
