/*
 * Item detail panel with a description, a skill item and a confirm button, driven by the mediator
 * created in Init.
 */
using UnityEngine;

public class UIItemDetail : UIPanelBase
{
    public const string UIName = "UIItemDetail";
    public UILabel lb_desc;
    public UIItem skill;
    public UIButton btn_confirm;

    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        InitMediator(new UIItemDetailMediator(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
