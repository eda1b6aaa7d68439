// Stand-in for NGUI's tweens and timed helpers (NGUI is not available here): UITweener with TweenPosition,
// TweenScale, TweenTransform; ActiveAnimation; SpringPanel; TypewriterEffect. They run in Update over game
// time (real time when ignoreTimeScale) and call their onFinished lists / callWhenFinished messages.
// A tween or spring stays still until the code plays it (prefabs here cannot mark a component disabled).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public static UITweener current;
    public Style style = Style.Once;
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    public GameObject eventReceiver { get; set; }
    public string callWhenFinished, callWhenPingpongForwardget, callWhenPingpongBackwardget;

    bool mPlayed, mStarted;
    float mTime, mStartTime, mFactor, mDirection = 1f;

    public GameObject cachedGameObject { get { return gameObject; } }
    public float tweenFactor { get { return mFactor; } set { mFactor = Math.Clamp(value, 0f, 1f); } }

    protected void Awake() { if (!mPlayed) enabled = false; }

    protected void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        mTime += delta;
        if (!mStarted) { delta = 0f; mStarted = true; mStartTime = mTime + delay; }
        if (mTime < mStartTime) return;
        mFactor += (duration > 0f ? delta / duration : 1000f) * mDirection;
        if (style == Style.Loop && mFactor > 1f) mFactor -= (float)Math.Floor(mFactor);
        else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
        {
            bool atEnd = mFactor > 1f;
            mFactor = atEnd ? 2f - mFactor : -mFactor;
            mFactor = Math.Clamp(mFactor, 0f, 1f);
            mDirection = -mDirection;
            Send(atEnd ? callWhenPingpongForwardget : callWhenPingpongBackwardget);
        }
        if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = Math.Clamp(mFactor, 0f, 1f);
            Sample(mFactor, true);
            enabled = false;
            current = this;
            EventDelegate.Execute(onFinished);
            Send(callWhenFinished);
            current = null;
        }
        else Sample(mFactor, false);
    }

    void Send(string message)
    {
        if (eventReceiver != null && !string.IsNullOrEmpty(message))
            eventReceiver.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// The factor reaches OnUpdate unchanged, so every tween here runs linearly; NGUI's UITweener
    /// first shapes it by its easing method and animation curve.
    /// </summary>
    public void Sample(float factor, bool isFinished) { OnUpdate(factor, isFinished); }
    protected virtual void OnUpdate(float factor, bool isFinished) { }

    public void Play() { Play(true); }
    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    public void Play(bool forward)
    {
        mPlayed = true;
        mDirection = forward ? 1f : -1f;
        if (!enabled) { enabled = true; mStarted = false; }
        Update();
    }

    // Back to the start of the current direction (1 when playing in reverse).
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    // ResetToEnd: to the "to" end; ResetToDefault: to the "from" end, set to play forward.
    public void ResetToEnd() { mStarted = false; mFactor = 1f; Sample(1f, false); }
    public void ResetToDefault() { mStarted = false; mDirection = 1f; mFactor = 0f; Sample(0f, false); }

    public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }
    public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }
    public void RemoveOnFinished(EventDelegate.Callback del) { EventDelegate.Remove(onFinished, del); }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    public bool worldSpace;

    protected override void OnUpdate(float f, bool isFinished)
    {
        Vector3 v = from * (1f - f) + to * f;
        if (worldSpace) transform.position = v; else transform.localPosition = v;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;

    protected override void OnUpdate(float f, bool isFinished) { transform.localScale = from * (1f - f) + to * f; }
}

// Moves (position, rotation, scale) from one transform to another; without "from", from where it started.
public class TweenTransform : UITweener
{
    public Transform from { get; set; }
    public Transform to { get; set; }
    bool mCached;
    Vector3 mPos, mScale;
    Quaternion mRot;

    protected override void OnUpdate(float f, bool isFinished)
    {
        if (to == null) return;
        if (!mCached) { mCached = true; mPos = transform.position; mRot = transform.rotation; mScale = transform.localScale; }
        Vector3 p = from != null ? from.position : mPos, s = from != null ? from.localScale : mScale;
        transform.position = p * (1f - f) + to.position * f;
        transform.rotation = Quaternion.Slerp(from != null ? from.rotation : mRot, to.rotation, f);
        transform.localScale = s * (1f - f) + to.localScale * f;
    }
}

public class ActiveAnimation : MonoBehaviour
{
    public static ActiveAnimation current;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    public GameObject eventReceiver { get; set; }
    public string callWhenFinished;
    Animation mAnim;
    bool mPlaying, mHolder;

    public static ActiveAnimation Play(Animation anim, AnimationOrTween.Direction playDirection)
    {
        return Play(anim, null, playDirection);
    }

    // Plays the clip (both directions play it as recorded) and reports when the animation stops playing.
    // Without an animation, a holder object reports at once on the next frame.
    public static ActiveAnimation Play(Animation anim, string clipName, AnimationOrTween.Direction playDirection)
    {
        GameObject go = anim != null ? anim.gameObject : new GameObject("ActiveAnimation");
        ActiveAnimation aa = go.GetComponent<ActiveAnimation>();
        if (aa == null) aa = go.AddComponent<ActiveAnimation>();
        aa.mAnim = anim;
        aa.mHolder = anim == null;
        aa.mPlaying = true;
        aa.enabled = true;
        aa.onFinished.Clear();
        if (anim != null)
        {
            if (string.IsNullOrEmpty(clipName)) anim.Play(); else anim.Play(clipName);
        }
        return aa;
    }

    protected void Update()
    {
        if (!mPlaying || (mAnim != null && mAnim.isPlaying)) return;
        mPlaying = false;
        enabled = false;
        current = this;
        EventDelegate.Execute(onFinished);
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            eventReceiver.SendMessage(callWhenFinished, null, SendMessageOptions.DontRequireReceiver);
        current = null;
        if (mHolder) Destroy(gameObject);
    }
}

// Springs its object's local position to target, then calls onFinished and disables itself.
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public static SpringPanel current;
    public Vector3 target;
    public float strength = 10f;
    public OnFinished onFinished;

    protected void Awake() { enabled = false; }

    protected void Update()
    {
        Vector3 p = transform.localPosition;
        // This is NGUI's spring step in closed form, 1 - (1 - 0.001 * strength) raised to the
        // frame's whole milliseconds, but NGUI caps a frame at one second and this does not.
        float k = 1f - (float)Math.Pow(1.0 - Math.Min(1.0, 0.001 * strength), Math.Round(Time.unscaledDeltaTime * 1000.0));
        // Only the transform moves here; NGUI's SpringPanel also shifts its UIPanel's clip offset
        // back by the same step, so the clipped view stays where it was.
        Vector3 next = p + (target - p) * k, r = target - next;
        if (r.x * r.x + r.y * r.y + r.z * r.z < 0.01f) End();
        else transform.localPosition = next;
    }

    public void End()
    {
        transform.localPosition = target;
        enabled = false;
        if (onFinished == null) return;
        current = this;
        onFinished();
        current = null;
    }
}

// Shows its label's text a character at a time at charsPerSecond (0 stops it), then runs onFinished.
public class TypewriterEffect : MonoBehaviour
{
    public static TypewriterEffect current;
    public int charsPerSecond = 20;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    UILabel mLabel;
    string mFullText = "";
    float mChars;
    bool mReset = true, mActive;

    public bool isActive { get { return mActive; } }

    protected void OnEnable() { mReset = true; }

    public void ResetToBeginning()
    {
        mReset = true;
        Update();
    }

    protected void Update()
    {
        if (mReset)
        {
            mReset = false;
            mActive = true;
            if (mLabel == null) mLabel = GetComponent<UILabel>();
            if (mLabel == null) mLabel = gameObject.AddComponent<UILabel>();
            mFullText = mLabel.text;
            mChars = 0f;
        }
        if (!mActive) return;
        // charsPerSecond = 0 stops the typing where it is
        mChars += Time.unscaledDeltaTime * charsPerSecond;
        int n = Math.Min(mFullText.Length, (int)mChars);
        // The text is cut by raw character count, so NGUI markup such as colour tags can show half
        // typed; NGUI's TypewriterEffect steps over such symbols while typing.
        mLabel.text = mFullText.Substring(0, n);
        if (n < mFullText.Length) return;
        mActive = false;
        current = this;
        EventDelegate.Execute(onFinished);
        current = null;
    }
}
