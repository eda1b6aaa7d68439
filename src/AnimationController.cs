/*
 * Wraps a Spine SkeletonAnimation so other code can queue animations, fade the skeleton and change
 * playback speed. Track 0 carries default or looping animations, and track 1 carries actions that
 * Reset, GetAnimationDuration, IsAnimationPlaying and IsAnimationOver inspect. Start captures the
 * skeleton's RGB into MainColor, which the alpha setters reuse so that only alpha changes. Start
 * also subscribes to the state's End event so that a callback set through SetAnimEndCallback fires
 * once.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class AnimationController : MonoBehaviour
{
    public SkeletonAnimation mAnimation;
    public MeshRenderer render;
    string mCurrentAnimation = null;
    public string[] DefaultLayerAnim;
    public bool autoPlay;
    Color MainColor;      // 骨骼的Color
    public SkeletonUtility utility;

    private float R;
    private float G;
    private float B;

    public float CurrentTimeScale;

    public Bone FindBone(string bonename)
    {
        return mAnimation.Skeleton.FindBone(bonename);
    }

    private void Awake()
    {
        if (mAnimation.skeleton != null)
        {
            MainColor = new Color(mAnimation.skeleton.R, mAnimation.skeleton.G, mAnimation.skeleton.B, 1f);
        }
    }

    private void Start()
    {
        if (mAnimation.skeleton!=null)
        {
            // Captured again here because the skeleton may still have been null when Awake ran.
            MainColor = new Color(mAnimation.skeleton.R, mAnimation.skeleton.G, mAnimation.skeleton.B, 1f);
        }
        if(autoPlay)
        {
            for(int i=0;i<DefaultLayerAnim.Length;i++)
            {
                // Names are queued one after another on track 0 and only the last one loops. With
                // three entries, the first two play once and the third repeats.
                AddAnimation(0, DefaultLayerAnim[i], i == DefaultLayerAnim.Length-1);
            }
        }
        AddEvent();
        // The state raises End for entries on any track, so the end callback can fire for a
        // track-0 entry as well as a track-1 entry.
        mAnimation.state.End+= ProessAnimationEnd;
    }

    public float Height{
        get{
            return mAnimation.Skeleton.Data.Height;
        }
    }

    public float Width{
        get{
            return mAnimation.Skeleton.Data.Width;
        }
    }

    public void SetDefaultAnimation(string animation, bool clear = true)
    {
        if (clear)
        {
            mAnimation.state.ClearTracks();
        }
        mAnimation.state.AddAnimation(0, animation, true, 0);
    }

    public void SetAnimation(string anim, bool loop,bool clear=false)
    {
        if (string.IsNullOrEmpty(anim))
        {
            return;
        }

        if(clear)
        {
            mAnimation.state.ClearTracks();
        }
        // Resetting to the setup pose keeps values keyed by the previous animation from leaking
        // into the new one.
        mAnimation.skeleton.SetToSetupPose();
        // Track 1 is applied over track 0, so this action plays on top of the default loop.
        mAnimation.state.SetAnimation(1,anim,loop);
    }

    public void AddAnimation(int track,string anim,bool loop)
    {
        if (string.IsNullOrEmpty(anim))
        {
            return;
        }

        mAnimation.state.AddAnimation(track, anim, loop, 0f);
    }

    public void SetAnimations(string anim, bool loop, bool clear = false, string next = null, float delay = 0f)
    {
        if (string.IsNullOrEmpty(anim))
        {
            return;
        }

        if (clear)
        {
            mAnimation.state.ClearTracks();
        }
        mAnimation.skeleton.SetToSetupPose();
        mAnimation.state.SetAnimation(0, anim, loop);

        if (!string.IsNullOrEmpty(next))
        {
            // With the default delay of 0, Spine starts next once anim's duration has elapsed, so
            // a one-shot anim flows into a looping next.
            mAnimation.state.AddAnimation(0, next, true,delay);
        }
    }

    public bool IsAnimationExist(string name)
    {
        return mAnimation.state.Data.SkeletonData.FindAnimation(name) != null;
    }

    public void Reset()
    {
        // Only the action track is cleared, so any track-0 loop keeps playing.
        mAnimation.state.ClearTrack(1);
    }

    public float GetAnimationDuration()
    {
        TrackEntry track = mAnimation.state.GetCurrent(1);
        if (track == null)
        {
            return 0f;
        }
        // Returns the end time in seconds of the track-1 entry's animation, not the time
        // remaining, and it ignores timeScale.
        return track.AnimationEnd;
    }

    public void SetAlpha(float alpha)
    {
        MainColor.a = alpha;
        mAnimation.skeleton.SetColor(MainColor);
    }

    public void SetRenderAlpha(float a)
    {
        for(int i=0;i<render.materials.Length;i++)
        {
            // Each material is set to white with the given alpha, which overwrites any tint it
            // had.
            render.materials[i].color = new Color(1f,1f,1f,a);
        }
    }

    public void SetTimeScale(float timeScale)
    {
        mAnimation.timeScale = timeScale;
    }

    public float GetTimeScale()
    {
        return mAnimation.timeScale;
    }

    public void UpdateAlpha(object obj)
    {
        // obj must be a boxed float; any other type throws InvalidCastException.
        float alpha = (float)obj;
        MainColor.a = alpha;
        mAnimation.skeleton.SetColor(MainColor);
    }

    public void AddAnimation(string ani, bool loop)
    {
        // Unlike the three-argument overload, this one always queues on track 1.
        mAnimation.state.AddAnimation(1, ani, loop, 0);
    }
    
    public void UpdateScale(object obj)
    {
        float timeScale = (float)obj;
        mAnimation.timeScale = timeScale;
    }

    public bool IsAnimationPlaying( string name)
    {
        if(mAnimation.state.GetCurrent(1)!=null)
        {
            // Only the current track-1 entry is compared, so queued entries are not counted.
            return string.Compare(mAnimation.state.GetCurrent(1).Animation.Name, name) == 0;
        }
        return false;
    }

    public bool IsAnimationOver()
    {
        // True only when track 1 holds no entry, for example after Reset or ClearTracks.
        return mAnimation.state.GetCurrent(1)==null;
    }

    public void PlayAnimation( string name )
    {

    }

    public void PauseAnimation()
    {

    }

    public void ResumeAnimation()
    {
        
    }

    public void AddEvent()
    {
        mAnimation.state.Event += ProessEvent;
    }

    public void ProessEvent(TrackEntry trackEntry, Spine.Event e)
    {
        
    }

    System.Action animEventCallback;
    public void SetAnimEndCallback(System.Action _cb)
    {
        // Only one callback is held, so a new one replaces any callback still pending.
        animEventCallback = _cb;
    }

    void ProessAnimationEnd(TrackEntry trackEntry)
    {
        if (animEventCallback != null)
        {
            animEventCallback();
            // Cleared after it runs, so each callback fires on one End event only.
            animEventCallback = null;
        }
    }
}
