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

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
