/*
 * Starts or ends tutorial guide steps through the guide data proxy, and returns false at once when
 * guides are off. With focus, it opens the guide panel if needed and starts the step. Without
 * focus, it completes the running guide when it matches the step and returns false.
 */
using UnityEngine;
using Google.Hessian;
using Cross;

public class GuideChecker
{
    public delegate bool GUIDE_CHECKER(string uiname, bool focus);
    public GuideChecker() {}

    public static bool GuideStepChecker(GuideType type, GuideStep step, bool focus = false)
    {
        if (GuideDefine.OpenGuide == false) { return false; }
        if (focus) {
            // The panel opens only when the step's guide exists and the panel is not already open,
            // and this happens before the step starts.
            if (ProxyManager.guideDataProxy.HasGuide(GuideDefine.GetGuideInfo(type, step)) && UIPanelManager.Instance.IsUIOpened("UIGuideCenter") == false) { UIPanelManager.Instance.OpenUI("UIGuideCenter"); }
            return ProxyManager.guideDataProxy.StartGuideStep(GuideDefine.GetGuideInfo(type, step));
        }
        else
        {
            if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(type, step))
            {
                ProxyManager.guideDataProxy.CompleteGuideStep(ProxyManager.guideDataProxy.ExecuteGuide);
            }
            return false;
        }
    }
}
