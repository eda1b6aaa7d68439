/*
 * Moves its game object with iTween, either to targetPosition or along the points added with
 * AddPath. While delay is positive, ProcessTweenWork only enables the component and marks it as
 * working. Update then counts the delay down and calls ProcessTweenWork again. When the move
 * finishes, completeEvent is sent to this game object. workCallback runs each time a move actually
 * starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ITweenPosition : MonoBehaviour {
    public iTween.EaseType easeType = iTween.EaseType.easeOutCirc;
    public float speed = 0f;
    public float time = 0f;

    [HideInInspector]
    public GameObject completeReciver;
    [HideInInspector]
    public Vector3 targetPosition;
    [HideInInspector]
    public string completeEvent;
    public float delay = 0f;



    public TargetVO vo;

    [HideInInspector]
    public List<Vector3> paths = null;
    public bool autoStart = false;
    bool work = false;
    [HideInInspector]
    public System.Action workCallback;

    public bool islocal = false;

    void Awake()
    {
        paths = new List<Vector3>();
    }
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
                delay = 0;
                ProcessTweenWork();
            }
        }
    }

    public void AddPath(Vector3 v)
    {
        if (paths == null)
        {
            paths = new List<Vector3>();
        }
        paths.Add(v);
    }

    void OnEnable()
    {
        if (autoStart)
        {
            ProcessTweenWork();
        }
    }
    public void ProcessTweenWork()
    {
        this.enabled = true;
        work = true;
        // The delay is counted only once: Update sets it to zero before calling back, so any later
        // call starts the move at once.
        if (delay > 0)
        {
            return;
        }
        if (workCallback != null)
        {
            workCallback();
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
        // A path takes the place of targetPosition, and islocal is passed only when no path is
        // set.
        if(paths.Count > 0)
        {
            ht.Add("path", paths.ToArray());
        }
        else
        {
            if (islocal)
            {
                ht.Add("islocal", true);
            }
            ht.Add("position", targetPosition);
        }
        ht.Add("oncompletetarget", this.gameObject);
        ht.Add("oncomplete", completeEvent);

        iTween.MoveTo(this.gameObject, ht);
    }
}
