/*
 * Sets the canvas scale factor to the screen width divided by 1920, so a screen 1280 pixels wide
 * gets about 0.67.
 */
using UnityEngine;

public class CanvasAdjust : MonoBehaviour
{
    public Canvas mcanvas;

    float device_width;
    float device_height;
    float standard_width = 1920.0f;
    float standard_height = 1080.0f;

    void Awake()
    {
        device_width = Screen.width;
        device_height = Screen.height;

        float standard_ratio = standard_width / standard_height;
        float device_ratio = device_width / device_height;

        mcanvas.scaleFactor = device_width / standard_width;
    }
}
