/*
 * Sets up the supply reward dialog, with its button, reward table and labels. Its behaviour lives
 * in the mediator that Init registers.
 */
using UnityEngine;
using PureMVC.Interfaces;

public class UISupply : UIDialogBase
{
    public const string UIName = "UISupply";
    public UIButton btn_ok;
    public UITable table_reward;
    public GameObject obj_rewarditem;
    public UILabel lb_start;
    public UILabel lb_end;
    public UILabel lb_btn;

    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        // Called from base Awake, so the mediator exists before any open or close.
        InitMediator(new UISupplyMediator(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
