/*
 * Sets the mine sprite renderer to sorting order 6 once, when the object starts.
 */
using UnityEngine;

public class RenderOrderAdjust : MonoBehaviour
{
    public SpriteRenderer render;
    
    public bool setForward;
    public SpriteRenderer mine;
    private Renderer temp;
    public int TargetrenderQueue= 3000;

    void Start()
    {
        mine.sortingOrder = 6;
    }
    void LateUpdate()
    {
    }


    void OnChangeRenderQueue()
    {
    }
}
