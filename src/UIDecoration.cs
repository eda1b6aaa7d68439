/*
 * Decoration browser dialog: a scroll view, grid and centering helper page through items, with
 * cost, unlock, discount and selection widgets filled by the mediator from Init. This class moves
 * the map camera on the animation hooks. The camera height goes to -2 when the open animation
 * begins and back to 0 when the close animation begins, so the scene shifts together with the
 * dialog.
 */
using UnityEngine;

public class UIDecoration : UIDialogBase
{
    public const string UIName = "UIDecoration";

    public UILabel lb_itemname;
    public GameObject obj_item;
    public UIButton btn_left;
    public UIButton btn_right;
	public UIScrollView scrollview;
    public UILabel lb_desc;
    public UIButton btn_buy;
    public UIButton btn_close;
    public UIGrid grid;
    public UICostItem cost;
    public UILabel lb_unlock;
    public GameObject obj_lock;
    public GameObject obj_unlock;
    public GameObject obj_empty;
    public SpringPanel spring;
    public UILabel lb_discount;
    public GameObject obj_selected;
    public GameObject obj_select;
    public UILabel lb_discountOnBuy;
    public UIButton btn_unlock;
    public UICostItem unlockcost;
    public UICenterOnChild center;
    public UITable table_name;
    public GameObject obj_namelock;
    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        InitMediator(new UIDecorationMediator(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void OnPlayOpenAnimBegine() {
        base.OnPlayOpenAnimBegine();
        // Paired with the reset in OnPlayCloseAnimBegin; if either call is removed, the camera
        // stays shifted after the dialog closes.
        MapManager.Instance.ChangeCameraHeight(-2);
    }

    protected override void OnPlayCloseAnimBegin() {
        base.OnPlayCloseAnimBegin();
        // Resets to 0 rather than undoing the -2, so the close assumes the camera was at height 0
        // before opening.
        MapManager.Instance.ChangeCameraHeight(0);
    }

    protected override void OnPlayOpenAnimEnd() {
        base.OnPlayOpenAnimEnd();
    }
}
