using UnityEngine;

public class UILogo : UIDialogBase {
    public const string UIName = "UILogo";

    public Animator anim_story;
    public Animation anim_mask;
    public UILabel lb_npc;
    public UIButton btn_block;
	public TypewriterEffect typer;
	public UIButton btn_skip;

    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
		InitMediator (new UILogoMediator (this));
    }
    
    // Animation event at the end of the story.
    void AnimOver()
    {
        GameManager.GetSingleton().SendNotification(UILogoMediator.Notify.Notify_AnimOver);
    }

    // Animation events of the story: a line of the npc (a text key), then a pause while it is typed.
    void NpcDialog(string key)
    {
        GameManager.GetSingleton().SendNotification(UILogoMediator.Notify.Notify_NpcDialog, Utility.GetString(key));
    }

    void PauseAnim()
    {
        GameManager.GetSingleton().SendNotification(UILogoMediator.Notify.Notify_PauseAnim);
    }

    // Animation event at the end of the mask that skipping plays.
    void SkipAnim()
    {
        GameManager.GetSingleton().SendNotification(UILogoMediator.Notify.Notify_SkipAnim);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
