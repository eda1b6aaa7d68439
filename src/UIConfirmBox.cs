/*
 * Confirmation dialog with a description, confirm and cancel buttons, a button table and an OK
 * label, driven by its mediator; UpdateToTop sets panel depth 110 so it draws over panels with
 * lower depth.
 */
using UnityEngine;

public class UIConfirmBox : UIDialogBase
{
    public const string UIName = "UIConfirmBox";
    public UILabel lb_desc;
    public UIButton btn_confirm;
    public UIButton btn_cancel;
    public UITable table_button;
    public UILabel lb_ok;

    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        InitMediator(new UIConfirmBoxMediator(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void UpdateToTop()
    {
        this.UpdatePanelDepth(110);
    }
}
