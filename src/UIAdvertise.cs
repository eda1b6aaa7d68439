/*
 * Holds references to a dialog's reward table, reward template, go button and reward item; its
 * mediator from Init does the work, and RefreshUI reaches that mediator only by a named
 * notification.
 */
using UnityEngine;

public class UIAdvertise : UIDialogBase
{
    public const string UIName = "UIAdvertise";
	public UITable table_reward;
	public GameObject obj_rewarditem;
	public UIButton btn_go;
	public UIItem itemreward;

    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        InitMediator(new UIAdvertiseMediator(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    public override void RefreshUI()
    {
        GameManager.GetSingleton().SendNotification("UIAdvertise_RefreshUI");

    }
}
