/*
 * Scales its game object to targetScale with iTween and sends completeEvent to itself when done.
 * While delay is positive, ProcessTweenWork only enables the component and marks it as working, so
 * Update can count the delay down and call ProcessTweenWork again. Speed and time are passed only
 * when they are positive.
 */
using UnityEngine;
using System.Collections;

public class ITweenScale : MonoBehaviour {

    public iTween.EaseType easeType;
    public float speed = 0f;
    public float time = 0f;

    [HideInInspector]
    public GameObject completeReciver;
    public Vector3 targetScale;
    [HideInInspector]
    public string completeEvent;
    public float delay = 0f;
    bool work = false;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (!work)
        {
            return;
        }
        if (delay > 0)
        {
            delay -= Time.deltaTime;
            if (delay <= 0)
            {
                // Setting delay to zero before the call lets the second pass get past the early
                // return and start the tween.
                delay = 0;
                ProcessTweenWork();
            }
        }
    }
    public void ProcessTweenWork()
    {
        this.enabled = true;
        work = true;
        if (delay > 0)
        {
            return;
        }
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

        ht.Add("scale", targetScale);

        iTween.ScaleTo(this.gameObject, ht);
    }
}
