/*
 * Rotates a target, or this object when no target is set, while the left mouse button is dragged.
 */
using UnityEngine;


[AddComponentMenu("NGUI/Examples/Spin With Mouse")]
public class SpinWithMouse : MonoBehaviour
{
    public Transform target;
    public float speed = 1f;
    Transform mTrans;
    Vector2 deltaV;
    Vector2 prevPosition;
    float currentTime;
    public Light mlight;
    Vector2 p1;
    Vector2 p2;
    public int distance = 35;
    float x;
    float y;
    Vector3 direction;
    public int camHeight;

    void Start()
    {
        mTrans = transform;
    }

    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            Vector2 position = Input.mousePosition;

            // The first pressed frame only stores the position, so a stale prevPosition from an
            // earlier drag never causes a jump. Release resets deltaV, which restarts this
            // priming.
            if (deltaV == Vector2.zero)
            {
                deltaV = prevPosition - position;
                prevPosition = position;
                return;
            }
            else
            {
                deltaV = prevPosition - position;
                prevPosition = position;
            }

            float h = Input.GetAxis("Mouse X");
            float v = Input.GetAxis("Mouse Y");
            float h1 = Input.GetAxis("Horizontal");
            float v1 = Input.GetAxis("Vertical");

            OnDrag(deltaV);
        }
        else if (Input.GetMouseButtonUp(0))
        {

            deltaV = Vector2.zero;
        }
    }

    void OnDrag(Vector2 delta)
    {
        float h = -0.5f * delta.x * speed;
        float v = 0.5f * delta.y * speed;
        x += h;
        y += v;
        if (target != null)
        {
            // The rotation is applied before the current one, so it turns in the parent's axes.
            // For example, delta (-5, 0) at speed 1 gives Euler(0, -2.5, 0).
            target.localRotation = Quaternion.Euler(-0.5f * delta.y * speed, 0.5f * delta.x * speed, 0f) * target.localRotation;
        }
        else
        {
            mTrans.localRotation = Quaternion.Euler(-0.5f * delta.y * speed, 0.5f * delta.x * speed, 0f) * mTrans.localRotation;
        }
    }
}
