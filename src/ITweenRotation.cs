/*
 * Starts one iTween rotation in Start. It passes the chosen easing, the speed and time when they
 * are positive, and targetScale, the Euler angles to turn to, under the rotation key. When the
 * rotation finishes, completeEvent is sent to this game object.
 */
using UnityEngine;
using System.Collections;

public class ITweenRotation : MonoBehaviour {
    public iTween.EaseType easeType;
    public float speed = 0f;
    public float time = 0f;

    [HideInInspector]
    public GameObject completeReciver;
    [HideInInspector]
    public Vector3 targetPosition;
    [HideInInspector]
    public Vector3 targetScale;
    [HideInInspector]
    public string completeEvent;
    public float delay = 0f;

    void Start()
    {
        ProcessTweenWork();
    }
    void ProcessTweenWork()
    {
        Hashtable ht = new Hashtable();
        
        ht.Add("easeType", easeType);
        if (speed > 0)
        {
            ht.Add("speed", speed);
        }
        if (time > 0)
        {
            ht.Add("time", time);
        }
        ht.Add("oncompletetarget", this.gameObject);
        ht.Add("oncomplete", completeEvent);
        ht.Add("rotation", targetScale);

        iTween.RotateTo(this.gameObject, ht);
    }
}
