using UnityEngine;

// Keeps a Spine animation's alpha at its NGUI panel's alpha, so it fades with the panel.
public class UISpineAlpha : MonoBehaviour
{
    public AnimationController controller;

    private UIPanel mPanel;
    private AnimationController mController;
    private float mAlpha;

    void Awake()
    {
        mPanel = GetComponentInParent<UIPanel>();
    }

    void LateUpdate()
    {
        if (controller == null || mPanel == null)
        {
            return;
        }
        float alpha = mPanel.alpha;
        if (controller != mController || alpha != mAlpha)
        {
            mController = controller;
            mAlpha = alpha;
            controller.SetAlpha(alpha);
        }
    }
}
