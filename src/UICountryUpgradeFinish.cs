/*
 * Dialog shown when a scene upgrade completes, listing its new level, capacity, speed and rewards
 * with close and share buttons; its mediator from Init fills it.
 */
using UnityEngine;

public class UICountryUpgradeFinish : UIDialogBase
{
    public const string UIName = "UICountryUpgradeFinish";
    public UIButton btn_close;
    public UILabel lb_title;
    public UITable table_reward;
    public GameObject obj_rewarditem;
    public GameObject obj_unlock;
    public UILabel lb_cityname;
    public UILabel lb_capacity;
    public UILabel lb_speed;
    public UISprite sp_city;
    public UILabel lb_level;
    public UIButton btn_share;

    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        InitMediator(new UICountryUpgradeFinishMediator(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    protected override void OnPlayCloseAnimEnd()
    {
        base.OnPlayCloseAnimEnd();

        // Sent only after the close animation, so listeners continue once the dialog is fully
        // gone.
        GameManager.GetSingleton().SendNotification("UICountryUpgradeFinish_AnimEnd");
    }
}
