// Stand-in for NGUI's controls (NGUI is not available here): UIWidgetContainer, UIButtonColor, UIButton
// (runs onClick on the OnClick message), UIProgressBar, UIInput and NGUITools.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer { }

public class UIButton : UIButtonColor
{
    public static UIButton current;
    public List<EventDelegate> onClick = new List<EventDelegate>();
    string mNormalSprite;

    public bool isEnabled { get { return enabled; } set { enabled = value; } }

    // The button's sprite shows the normal sprite.
    public string normalSprite
    {
        get { return mNormalSprite; }
        set { mNormalSprite = value; UISprite sp = GetComponent<UISprite>(); if (sp != null) sp.spriteName = value; }
    }

    public void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = null; }
    }
}

public class UIProgressBar : UIWidgetContainer
{
    public static UIProgressBar current;
    Transform mThumb;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    float mValue = 1f;

    // The bar's thumb, a child "thumb" (made when first wanted).
    public Transform thumb
    {
        get
        {
            if (mThumb == null) mThumb = transform.Find("thumb");
            if (mThumb == null) { mThumb = new GameObject("thumb").transform; mThumb.parent = transform; }
            return mThumb;
        }
        set { mThumb = value; }
    }

    // The thumb sits along the bar's width (its widget's, else 100) at the value.
    public float value
    {
        get { return mValue; }
        set
        {
            float v = Math.Clamp(value, 0f, 1f);
            UIWidget w = GetComponent<UIWidget>();
            Vector3 p = thumb.localPosition;
            thumb.localPosition = new Vector3((v - 0.5f) * (w != null ? w.width : 100), p.y, p.z);
            if (v == mValue) return;
            mValue = v;
            current = this;
            EventDelegate.Execute(onChange);
            current = null;
        }
    }
}

public class UIInput : MonoBehaviour
{
    UILabel mLabel;
    string mValue = "", mDefaultText = "";

    // The input's label: a label below it, else a child "label" made when first wanted.
    public UILabel label
    {
        get
        {
            if (mLabel == null) mLabel = GetComponentInChildren<UILabel>(true);
            if (mLabel == null)
            {
                GameObject go = new GameObject("label");
                go.transform.parent = transform;
                mLabel = go.AddComponent<UILabel>();
            }
            return mLabel;
        }
        set { mLabel = value; }
    }

    public string value { get { return mValue; } set { mValue = value ?? ""; UpdateLabel(); } }
    public string defaultText { get { return mDefaultText; } set { mDefaultText = value ?? ""; UpdateLabel(); } }

    // The label shows the value, or the default text while the value is empty.
    void UpdateLabel()
    {
        label.text = mValue.Length > 0 ? mValue : mDefaultText;
    }
}

public static class NGUITools
{
    public static float soundVolume = 1f;
}
