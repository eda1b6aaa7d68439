/*
 * Purchase dialog for one item whose logic lives in its mediator, while this class runs a particle
 * effect tied to the open and close animations. The effect is made once, behind the item icon,
 * when the first open animation ends. It is hidden as each close begins and shown again on the
 * next open. A notification at the end of the close animation tells listeners the dialog has fully
 * gone.
 */
using UnityEngine;

public class UIBuyItem : UIDialogBase
{
    public const string UIName = "UIBuyItem";
    public UIItem item;
    public UICostItem price;
    public UIButton btn_close;
    public UIButton btn_confirm;
    public Transform trans_effect;
    private GameObject effect;
    public override string GetUIName() {
        return UIName;
    }

    protected override void Init() {
        InitMediator(new UIBuyItemMediator(this));
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    protected override void OnPlayOpenAnimEnd() {
        base.OnPlayOpenAnimEnd();
        // Lazy creation keeps one effect instance for the dialog's whole life; parenting to the
        // icon widget makes the particles sort with it.
        if (effect == null) {
            effect = Utility.CreateParticleEffect(ParticleDefine.ITEMEFFECT, trans_effect, false);
            effect.GetComponent<UIParticles>().parentWiget = item.sp_icon;
        } else {
            effect.SetActive(true);
        }
    }

    protected override void OnPlayCloseAnimBegin() {
        base.OnPlayCloseAnimBegin();
        if (effect != null) {
            effect.SetActive(false);
        }
    }

    protected override void OnPlayCloseAnimEnd() {
        base.OnPlayCloseAnimEnd();
        // Sent only after the close animation, so handlers run once the dialog is off screen.
        GameManager.GetSingleton().SendNotification("UIBuyItem_AnimClose");
    }
}
