/*
 * Purchase dialog for a pet whose logic lives in its mediator, while this class plays a backdrop
 * particle effect when each open animation ends and hides it when closing begins.
 */
using UnityEngine;

public class UIBuyPet : UIDialogBase
{
    public const string UIName = "UIBuyPet";
    public UILabel lb_desc;
    public UICostItem price;
    public UIButton btn_close;
    public UIButton btn_confirm;
    public UISprite sp_bg;
    public UISprite sp_petframe;
    public Transform trans_pet;
    public UISpineAlpha sa;
    private GameObject effect;
    private Animation[] anims;

    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        InitMediator(new UIBuyPetMediator(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    protected override void OnPlayOpenAnimEnd()
    {
        base.OnPlayOpenAnimEnd();
        // The effect and its child Animation components are found only once, so later opens reuse
        // the cached array. Because anims is filled in the same branch that creates effect, it is
        // never null when the loop below runs. isForward and the parent widget keep the particles
        // drawn relative to the background sprite.
        if (effect == null)
        {
            effect = Utility.CreateParticleEffect(ParticleDefine.PET_BUY_BACK, sp_petframe.transform, false);
            effect.GetComponent<UIParticles>().parentWiget = sp_bg;
            effect.GetComponent<UIParticles>().isForward = true;
            anims = effect.GetComponentsInChildren<Animation>();
        }
        // Activated on every open, not only the first, because closing deactivates it; each child
        // animation is then restarted from the start.
        effect.SetActive(true);
        for (int i = 0; i < anims.Length; i++)
        {
            anims[i].Play();
        }
    }

    protected override void OnPlayCloseAnimBegin()
    {
        base.OnPlayCloseAnimBegin();
        if (effect != null)
        {
            effect.SetActive(false);
        }
    }
}
