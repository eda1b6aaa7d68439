/*
 * Orbits a scene camera around the world origin in response to mouse drags. After release the
 * rotation coasts and slows down, and a short click raycasts to pick objects. Assigning
 * cameraState places the camera at that state's height and distance behind target. Moving blocks
 * drag input while a TweenTransform flies the camera. The move methods start tweens and record
 * targetState, which OnMoveFinish then applies. trans_movefrom keeps the pose saved before a move
 * so that MoveBack can return to it.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// While Moving, drag and click input is ignored, and only the coasting rotation continues.
/// </summary>
public enum CameraState
{
    Far,
    Near,
    Moving
}

public class ScenseCamera : MonoBehaviour
{
    private CameraState mCameraState = CameraState.Far;
    /// <summary>
    /// The state that OnMoveFinish applies when a tween ends.
    /// </summary>
    private CameraState targetState;
    public List<Transform> scenseDefaultCamera;
    public List<Transform> scenseFarCamera;

    private TweenTransform tw;
    public Camera mCamera;

    /// <summary>
    /// Screen-space drag in pixels, summed since the press. At release it separates a click from a
    /// drag.
    /// </summary>
    private Vector2 deltaV;
    private Vector2 prevPosition;

    public Transform target;

    public Light mlight;

    public int distance = 35;
    private Vector2 p1;
    private Vector2 p2;
    private float x;
    private float y;
    private Vector3 direction;

    public int farcamheight;
    public int fardistance;
    /// <summary>
    /// Rotation sign used in Near: 1 after a rightward drag, otherwise -1.
    /// </summary>
    int dir = 1;
    public int nearcamheight;
    public int neardistance;
    public int camHeight;

    public Vector3 prevWorldPos;

    /// <summary>
    /// Rotation speed in degrees. While dragging it holds the angle for that frame, and after
    /// release it is scaled up and then decays.
    /// </summary>
    public float angleV;
    public Vector3 axisV;
    public Vector3 preVFirst;
    public Vector3 prevSecond;


    bool singleTouch;
    bool mulityTouch;

    bool touchStart;

    /// <summary>
    /// Extra height that is used only by the next cameraState assignment and then cleared.
    /// </summary>
    public int extrah = 0;

    public Transform trans_movefrom;


    void Start()
    {
        // Goes through the setter so the camera is actually positioned, not only labelled.
        cameraState = CameraState.Far;
        tw = GetComponent<TweenTransform>();
    }

    public CameraState cameraState
    {
        // Clears angleV to stop any coasting. Moving keeps the current height and distance. For
        // example, with farcamheight 20 and fardistance 35, the offset (0,20,-35) is rotated by
        // the camera's rotation and added to target's position.
        set
        {
            mCameraState = value;
            angleV = 0;
            switch (mCameraState)
            {
                case CameraState.Far:
                    camHeight = farcamheight;
                    distance = fardistance;
                    break;
                case CameraState.Near:
                    camHeight = nearcamheight;
                    distance = neardistance;
                    break;
            }

            direction = new Vector3(0, camHeight + extrah, -distance);
            transform.position = (target != null ? target.position : Vector3.zero) + transform.rotation * direction;

            extrah = 0;
        }
        get
        {
            return mCameraState;
        }
    }

    
    void Update()
    {

        // While a guide is running, nothing happens here at all, including coasting.
        if (ProxyManager.guideDataProxy != null && ProxyManager.guideDataProxy.GuideAvaliable && ProxyManager.guideDataProxy.ExecuteGuide != null)
            return;
        
        if (UILoading.IsInitialized())
            return;

        
        if (UIPanelManager.Instance.OverUI() || UICamera.isOverUI || cameraState == CameraState.Moving || UIPanelManager.Instance.IsUIOpened("UIDecoration"))
        {
            // Exponential decay: with angleV at 30 and a deltaTime of 0.02, the camera turns 0.6
            // degrees and angleV drops to 29.4. Below 0.1 the speed snaps to zero.
            if (angleV > .1f)
            {
                float deltaAngle = angleV * Time.deltaTime;
                if (cameraState == CameraState.Far)
                    transform.RotateAround(Vector3.zero, axisV, -1 * deltaAngle);
                else
                    transform.RotateAround(Vector3.zero, axisV, dir * deltaAngle);

                angleV -= deltaAngle;
            }
            else
            {
                angleV = 0f;
            }

            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            touchStart = true;
            angleV = 0;
            deltaV = Vector2.zero;
            prevPosition = Input.mousePosition;

            dir = 1;
        }
        else if (Input.GetMouseButton(0))
        {
           

            Vector2 temp = Input.mousePosition;

            if (temp.x > prevPosition.x)
                dir = 1;
            else
                dir = -1;

            // The first frame that moves only records the start point and returns, so rotation
            // begins on the next frame. With no movement, deltaV stays zero and this branch
            // repeats.
            if (deltaV == Vector2.zero)
            {
                deltaV = prevPosition - temp;

                prevPosition = temp;

                prevWorldPos = mCamera.ScreenToWorldPoint(new Vector3(temp.x, temp.y, 10));

                return;
            }
            else
            {
                deltaV += (prevPosition - temp);
            }

            Vector3 world = mCamera.ScreenToWorldPoint(new Vector3(temp.x, temp.y, 10));

            Vector3 pp1 = prevWorldPos - target.position;
            Vector3 pp2 = world - target.position;
            // Vector3.Angle is unsigned, from 0 to 180, so the direction of rotation comes from
            // axisV in Far and from dir in Near.
            angleV = Vector3.Angle(pp1, pp2);

            if (cameraState == CameraState.Far)
            {

                // The cross product is perpendicular to both rays from target, and the camera
                // turns the opposite way around it.
                axisV = Vector3.Cross(pp1, pp2);

                transform.RotateAround(Vector3.zero, axisV, -1 * angleV);
            }
            else if (cameraState == CameraState.Near)
            {
                // Requires a map whose scenseId equals the current scene. Its trans_near_axis
                // position is used as the rotation axis.
                var map = MapManager.Instance.maps.Find(x => { return x.scenseId == ProxyManager.cottageProxy.curScense; });
                axisV = map.trans_near_axis.position;
                transform.RotateAround(Vector3.zero, axisV, dir * angleV);
            }


            // Resetting the position keeps only the rotation produced by RotateAround, so the
            // distance from target stays fixed. extrah is not added here.
            direction = new Vector3(0, camHeight, -distance);
            transform.position = (target != null ? target.position : Vector3.zero) + transform.rotation * direction;

            prevPosition = temp;

            // Sampled again after the camera has moved, so the next frame's angle is measured from
            // the new view.
            prevWorldPos = mCamera.ScreenToWorldPoint(new Vector3(temp.x, temp.y, 10));


        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Ignores a release that had no press recorded by this component, such as a press made
            // over UI.
            if (!touchStart)
                return;
            touchStart = false;
            // A click means the total drag has a squared length under 0.1, that is, under about
            // 0.32 pixels.
            if (deltaV.sqrMagnitude < .1f)
            {
                Ray ray = mCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit))
                {
                    // Objects whose name contains this substring start the gold fly. Otherwise, in
                    // Far only, the object name is mapped to a country id, and a positive id flies
                    // the camera there.
                    if (hit.collider.gameObject.name.IndexOf("jingbi") >= 0)
                    {
                        MapManager.Instance.StartGoldFly(hit.collider.gameObject);
                    }
                    else if (cameraState == CameraState.Far)
                    {
                        int countryId = MapManager.Instance.FindMapdataId(hit.collider.gameObject.name);
                        if (countryId > 0)
                        {
                            MoveToDefault(countryId);
                        }
                    }
                }
            }
            else
            {
                // The last drag angle is boosted by the larger drag axis divided by 10. For
                // example, 2 degrees with deltaV (-150,40) gives 30.
                angleV *= Mathf.Max(Mathf.Abs(deltaV.x), Mathf.Abs(deltaV.y)) / 10;
                float deltaAngle = angleV * Time.deltaTime;
                if (cameraState == CameraState.Far)
                    transform.RotateAround(Vector3.zero, axisV, -1 * deltaAngle);
                else
                    transform.RotateAround(Vector3.zero, axisV, dir * deltaAngle);

                angleV -= deltaAngle;
            }

        }
        else
        {
            // Unlike the UI branch, this one never snaps to zero, so angleV only approaches zero.
            if (angleV > 0)
            {
                float deltaAngle = angleV * Time.deltaTime;
                if (cameraState == CameraState.Far)
                    transform.RotateAround(Vector3.zero, axisV, -1 * deltaAngle);
                else
                    transform.RotateAround(Vector3.zero, axisV, dir * deltaAngle);
                angleV -= deltaAngle;
            }

        }
    }


    /// <summary>
    /// Turns the unsigned angle into 0 to 360 using the sign of the cross product's z. From (1,0,0)
    /// to (0,1,0) gives 90, and the reverse gives 270. Parallel vectors give 360.
    /// </summary>
    float Angle360(Vector3 fro, Vector3 to)
    {
        if (Vector3.Cross(fro, to).z > 0)
        {
            return Vector3.Angle(fro, to);
        }
        else
        {
            return 360 - Vector3.Angle(fro, to);
        }
    }



    /// <summary>
    /// countryId is 1-based: id 1 uses scenseDefaultCamera[0]. Only a move from Far saves the pose
    /// and switches to Moving with Near as the target. From other states the tween runs without a
    /// state change.
    /// </summary>
    public void MoveToDefault(int countryId)
    {
        if (cameraState == CameraState.Far)
        {
            trans_movefrom.position = transform.position;
            trans_movefrom.localEulerAngles = transform.localEulerAngles;
            cameraState = CameraState.Moving;
            targetState = CameraState.Near;
        }

        tw.from = transform;
        tw.to = scenseDefaultCamera[countryId - 1];

        tw.ResetToBeginning();
        tw.PlayForward();


        GameManager.GetSingleton().SendNotification("CountrySelect", countryId);
    }

    /// <summary>
    /// Changes neither cameraState nor targetState. It still overwrites trans_movefrom, so a later
    /// MoveBack returns to the pose from before this move.
    /// </summary>
    public void MoveToCountry(int countryId)
    {
        tw.from = transform;
        if (cameraState == CameraState.Far)
        {
            tw.to = (scenseFarCamera[countryId - 1]);
        }
        else
        {
            tw.to = (scenseDefaultCamera[countryId - 1]);
        }

        trans_movefrom.position = transform.position;
        trans_movefrom.localEulerAngles = transform.localEulerAngles;


        tw.ResetToBeginning();
        tw.PlayForward();
    }




    public void MoveToNearCountry(int countryid, bool isdecoration)
    {
        if (cameraState == CameraState.Far)
        {
            trans_movefrom.position = transform.position;
            trans_movefrom.localEulerAngles = transform.localEulerAngles;
            cameraState = CameraState.Moving;
            targetState = CameraState.Near;
        }


        tw.from = transform;
        tw.to = scenseDefaultCamera[countryid - 1];

        tw.ResetToBeginning();
        tw.PlayForward();

        // A non-decoration move adds decorationFly to run when the tween ends; a decoration move
        // removes it.
        if (isdecoration == false)
            tw.AddOnFinished(decorationFly);
        else
            tw.RemoveOnFinished(decorationFly);
    }

    void decorationFly()
    {
        MapManager.Instance.StartGemFly();
        // Removes itself so the gem fly runs only once per registration.
        tw.RemoveOnFinished(decorationFly); 
    }


    public void MoveBack()
    {

        tw.from = transform;
        tw.to = trans_movefrom;

        tw.ResetToBeginning();
        tw.PlayForward();

        // The setter clears coasting and repositions the camera from the current height and
        // distance. Far is applied only once OnMoveFinish runs.
        cameraState = CameraState.Moving;
        targetState = CameraState.Far;

    }

    public void OnMoveFinish()
    {
        // Goes through the setter, which places the camera for the new state and applies any
        // pending extrah before the notification is sent.
        cameraState = targetState;

        GameManager.GetSingleton().SendNotification("CameraMoveEnd", cameraState);
    }

    public void ChangeCameraHeight(int h)
    {
        // During an active tween, h is stored in extrah and the tween jumps to its end, so the
        // height is applied at the next state assignment. Otherwise h is applied at once and not
        // stored, so the next state assignment drops it.
        if (tw.isActiveAndEnabled)
        {

            extrah = h;
            tw.ResetToEnd();
        }
        else
        {
            direction = new Vector3(0, camHeight + h, -distance);
            transform.position = (target != null ? target.position : Vector3.zero) + transform.rotation * direction;
        }

    }

}
