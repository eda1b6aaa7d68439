/*
 * Drives a pet sprite's AnimationController from game events. SetAnim maps each Pet2D_State to one
 * animation request, Copy takes over another pet's animation setup, and Start falls back to a
 * looping idle.
 */
using UnityEngine;

public enum Pet2D_State
{
    Idle,
    Victory,
    Happy,
    Skill,
    Start,
    UI,
}

public class Pet2D : MonoBehaviour {

    public AnimationController controller;
    public UIElement element;

    /// <summary>
    /// The first renderer slot is copied only when this pet has an element, and the source must
    /// then have one too.
    /// </summary>
    public void Copy(Pet2D _pet2D)
    {
        controller.mAnimation = _pet2D.controller.mAnimation;
        controller.render = _pet2D.controller.render;
        if (element != null)
        {
            element.rendererArray[0] = _pet2D.element.rendererArray[0];
        }
    }

    public void SetAnim(Pet2D_State _state)
    {
        switch (_state)
        {
            // Idle requests nothing and keeps whatever is already playing.
            case Pet2D_State.Idle:
                
                break;
            case Pet2D_State.Victory:
                controller.SetAnimations("happy", true, false, "idle", 5);
                break;
            case Pet2D_State.Happy:
                controller.SetAnimations("skill", false, false, "idle", 0);
                break;
            case Pet2D_State.Skill:
                controller.SetAnimations("skill", false, true, "idle", 0);
                break;
            case Pet2D_State.Start:
                controller.SetAnimations("start", true, true, "idle");
                break;
            case Pet2D_State.UI:
                controller.SetDefaultAnimation("uiidle",true);
                break;
        }
    }

    void Start()
    {
        // An animation named before Start is kept.
        if (string.IsNullOrEmpty(controller.mAnimation.AnimationName))
        {
            controller.SetDefaultAnimation("idle",true);
        }
    }

}
