// Stand-in for NGUI's UICamera (NGUI is not available here): the start delivers touches with Notify, which
// sends the message (OnClick, OnPress(bool), OnDrag(Vector2)) to the object's components. The game's
// customised touch lock: while SetTouchGameObject(name) is in force only that object (or its children)
// can be touched; PauseSetTouch(true) suspends the lock (for a confirm box) until PauseSetTouch(false).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public GameObject pressed;
        public Vector2 delta, totalDelta;
    }

    public static List<UICamera> list = new List<UICamera>();
    public static Camera currentCamera;
    public static bool isOverUI;
    public static MouseOrTouch currentTouch = new MouseOrTouch();
    public static GameObject locktouchObj;
    static string mLockName;
    static bool mLockPaused;

    protected void Awake()
    {
        list.Add(this);
        if (currentCamera == null) currentCamera = GetComponent<Camera>();
    }

    protected void OnDestroy()
    {
        list.Remove(this);
        if (currentCamera == GetComponent<Camera>()) currentCamera = list.Count > 0 ? list[0].GetComponent<Camera>() : null;
    }

    public static void SetTouchGameObject(string name)
    {
        mLockName = string.IsNullOrEmpty(name) ? null : name;
        locktouchObj = mLockName == null ? null : GameObject.Find(mLockName);
    }

    public static void PauseSetTouch(bool pause) { mLockPaused = pause; }

    public static bool IsTouchAllowed(GameObject go)
    {
        if (mLockPaused || mLockName == null) return true;
        for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
            if (t.gameObject == locktouchObj || t.name == mLockName) return true;
        return false;
    }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy || !IsTouchAllowed(go)) return;
        if (currentCamera == null && list.Count > 0) currentCamera = list[0].GetComponent<Camera>();
        if (funcName == "OnPress" && obj is bool down && down) currentTouch = new MouseOrTouch { pressed = go };
        else if (funcName == "OnDrag" && obj is Vector2 d) { currentTouch.delta = d; currentTouch.totalDelta = currentTouch.totalDelta + d; }
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }
}
