/*
 * Save-data recovery dialog showing cottage, gold and gem values with an info table and reward
 * table, plus confirm and cancel buttons, driven by its mediator. UpdateToTop sets panel depth 110
 * so it draws over panels with lower depth.
 */
using UnityEngine;

public class UIDataRecover : UIDialogBase
{
    public const string UIName = "UIDataRecover";
    public UILabel lb_desc;
    public UIButton btn_confirm;
    public UIButton btn_cancel;
    public UILabel lb_cottage;
    public UILabel lb_gold;
    public UILabel lb_gem;
    public UITable table_info;
    public UITable table_reward;
    public GameObject obj_rewarditem;

    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        InitMediator(new UIDataRecoverMediator(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    
    public void UpdateToTop()
    {
        this.UpdatePanelDepth(110);
    }
    public override void RefreshUI()
    {
        GameManager.GetSingleton().SendNotification("UIDataRecover_RefreshUI");

    }
}
