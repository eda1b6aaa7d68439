/*
 * Pet selection dialog that exposes a pet grid, an item object and a scroll view to
 * UIPetSelectMediator; RefreshUI forwards UIPetSelect_RefreshUI to it.
 */
using UnityEngine;

public class UIPetSelect : UIDialogBase
{
    public const string UIName = "UIPetSelect";

    public UIGrid table_pet;
    public GameObject obj_pet;
    public UIButton btn_close;

    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        InitMediator(new UIPetSelectMediator(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public UIScrollView scroll_pet;

    public override void RefreshUI()
    {
        GameManager.GetSingleton().SendNotification("UIPetSelect_RefreshUI");
    }
}
