/*
 * Holds inspector-assigned references to a dialog's buttons, price and discount labels, item
 * table, timer and gold item, and leaves all behaviour to the mediator built in Init.
 */
using UnityEngine;

public class UIActivity : UIDialogBase
{
    public const string UIName = "UIActivity";
    public UIButton btn_go;
    public UIButton btn_cancel;
    public UILabel lb_oldprice;
    public UILabel lb_discountprice;
    public UILabel lb_discount;
    public UITable table_items;
    public GameObject obj_item;
    public UILabel lb_timeleft;
    public UILabel lb_coin;
    public UILabel lb_oldpricetitle;
    public UILabel lb_discountpricetitle;
    public UIItem itemGold;

    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        InitMediator(new UIActivityMediator(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    public override void RefreshUI()
    {
        // Refresh goes through the notification bus, so this string must match the name the
        // mediator listens for, or nothing updates.
        GameManager.GetSingleton().SendNotification("UIActivity_RefreshUI");

    }
}
