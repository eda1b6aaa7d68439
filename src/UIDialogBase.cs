/*
 * Gives full-screen dialogs a mask object that is pushed slightly past the screen edges and can be
 * recoloured when the dialog wakes. The mask is then shown or hidden as the dialog gains or loses
 * focus. When focus moves to another dialog, that dialog's m_autoContrlMask setting decides
 * whether this mask hides.
 */
using UnityEngine;

public abstract class UIDialogBase : UIPanelBase
{
    public GameObject m_objMask;
    //是否由当前UI来控制遮罩的显隐状态（这个字段的主要用处是为了支持两个全屏的UI互相覆盖，如果这个字段为true的话，那么控制遮罩时，检查的是覆盖上来的UI是不是也是全屏Dialog。
    //如果为false，那么遮罩的显隐状态则和覆盖上来的UI无关）
    public bool m_autoContrlMask = true;
    public bool m_adjustMaskColor = true;

    /// <summary>
    /// Shared by every dialog; it is applied in Awake only when m_adjustMaskColor is true and the
    /// mask has a UISprite.
    /// </summary>
    static Color m_maskColor = new Color(255/255f, 255/255f, 255/255f, 0.8235294f);

    protected override void Awake()
    {
        base.Awake();
        if (m_objMask != null)
        {
            UIWidget mask_widget = m_objMask.GetComponent<UIWidget>();
            if (mask_widget != null)
            {
                // Negative left and bottom offsets with positive right and top offsets push each
                // mask edge 10 units outward from its anchor target, so the mask overlaps the area
                // it covers.
                mask_widget.leftAnchor.absolute = -10;
                mask_widget.rightAnchor.absolute = 10;
                mask_widget.bottomAnchor.absolute = -10;
                mask_widget.topAnchor.absolute = 10;
            }
            if (m_adjustMaskColor)
            {
                UISprite mask_sprite = m_objMask.GetComponent<UISprite>();
                if (mask_sprite != null)
                {
                    mask_sprite.color = m_maskColor;
                }
            }
        }
    }

    public override void OnFocusStateChange(bool gotFocus, UIPanelBase ui)
    {
        base.OnFocusStateChange(gotFocus, ui);
        //回复遮罩有效性
        if (m_autoContrlMask && m_objMask!=null)
        {
            // Gaining focus always shows the mask. Losing focus hides it unless the covering UI is
            // a dialog with m_autoContrlMask false: a covering plain panel hides it, a covering
            // dialog with true hides it, and a covering dialog with false leaves it shown.
            if (!gotFocus)
            {
                if (ui is UIDialogBase)
                {
                    UIDialogBase dialog = ui as UIDialogBase;
                    if (dialog.m_autoContrlMask)
                    {
                        m_objMask.SetActive(gotFocus);
                    }
                }
                else
                {
                    m_objMask.SetActive(gotFocus);
                }
            }
            else
            {
                m_objMask.SetActive(gotFocus);
            }
        }
    }

}
