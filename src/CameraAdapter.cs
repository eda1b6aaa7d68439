/*
 * Measures the screen once in Awake against a 1920x1080 reference, publishes static scale factors
 * for cameras and UI, and shows a black block on very wide or very narrow screens.
 */
using UnityEngine;

public class CameraAdapter : MonoBehaviour
{
    public static float standard_width = 1920.0f;
    public static float standard_height = 1080.0f;

    private static float _mUIScale = 1f;
    public static float mUIScale
    {
        get
        {
            return _mUIScale * _mUIAdjustor;
        }
    }
    private static float _mAdjustor = 1f;
    public static float mAdjustor
    {
        get
        {
            return _mAdjustor;
        }
    }

    private static float _mUIAdjustor = 1f;
    public static void ChangeUIScale(float width)
    {
        // Each call multiplies the adjustor again rather than replacing it, so repeated calls
        // compound.
        _mUIAdjustor *= width / standard_width;
    }
    public static void AdjustUIPanelSize(UIPanel panel)
    {
        if (panel == null)
        {
            return;
        }

        Vector3[] temp = panel.localCorners;
        // The first local corner's x, made positive and doubled, is taken as the panel width.
        ChangeUIScale(Mathf.Abs(temp[0].x) * 2);
    }

    private float device_width;
    private float device_height;
    public float adjustor = 1f;

    public GameObject obj_blackBlock;
    void Awake()
    {
        device_width = Screen.width;
        device_height = Screen.height;

        float standard_ratio = standard_width / standard_height;
        float device_ratio = device_width / device_height;

        // On a 2400x1080 screen, adjustor is 1.78/2.22, about 0.8, and _mUIScale is 1920/2400,
        // which is 0.8. The ratio of 2.22 also turns the black block on.
        adjustor = standard_ratio/ device_ratio;

        _mAdjustor = adjustor;

        _mUIScale = standard_width / device_width;
        
        float screenRatio = (float)Screen.width / Screen.height;
        obj_blackBlock.SetActive(screenRatio>=19f/10 || screenRatio<1/2f);
    }
}
