/*
 * Scene upgrade dialog holding the current and next level labels, capacity and speed bars with
 * their current and added values, an upgrade cost, a reward table and max-level and reward-hint
 * objects. All behaviour is left to the mediator created in Init.
 */
using UnityEngine;

public class UICountryUpgrade : UIDialogBase
{
    public const string UIName = "UICountryUpgrade";
    public GameObject obj_rewardItem;
    public UITable table_reward;
    public UIButton btn_upgrade;
    public UIButton btn_close;
    public UISprite sp_cityicon;
    public UILabel lb_citylv;
    public UILabel lb_citylv_next;
    public UIProgressBar progress_capacity;
    public UIProgressBar progress_speed;
    public UICostItem upgradeCost;
    public UIProgressBar progress_next_cap;
    public UIProgressBar progress_next_speed;
    public UILabel lb_curcap;
    public UILabel lb_addcap;
    public UILabel lb_curspeed;
    public UILabel lb_addspeed;
    public GameObject obj_max;
    public GameObject obj_rewardhint;
    public GameObject obj_ui;

    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        InitMediator(new UICountryUpgradeMediator(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
