/*
 * Dialog with a single content label, driven by the mediator made in Init; UpdateToTop sets the
 * panel depth to 110 so it draws over panels with lower depth.
 */
using UnityEngine;

public class UIBubble : UIDialogBase
{
    public const string UIName = "UIBubble";
    public UILabel lb_content;
    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        InitMediator(new UIBubbleMediator(this));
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
