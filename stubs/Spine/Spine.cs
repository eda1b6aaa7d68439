// Stand-in for the Spine runtime (spine-csharp and spine-unity are not available here). Nothing is drawn:
// a SkeletonAnimation plays its tracks over game time. Every animation name exists and lasts DefaultDuration.
// (No type is named Animation here, so files that import both Spine and UnityEngine still mean UnityEngine.Animation.)
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class SpineAnimation
    {
        public const float DefaultDuration = 1f;
        public SpineAnimation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; private set; }
        public float Duration { get; private set; }
    }

    public class Event { }

    public class Bone
    {
        public Bone(string name) { Name = name; }
        public string Name { get; private set; }
        public float WorldY { get; set; }
    }

    public class SkeletonData
    {
        readonly Dictionary<string, SpineAnimation> animations = new Dictionary<string, SpineAnimation>();
        public float Width { get; set; }
        public float Height { get; set; }
        public SpineAnimation FindAnimation(string name)
        {
            if (name == null) return null;
            SpineAnimation a;
            if (!animations.TryGetValue(name, out a)) animations[name] = a = new SpineAnimation(name, SpineAnimation.DefaultDuration);
            return a;
        }
    }

    public class AnimationStateData
    {
        public AnimationStateData(SkeletonData data) { SkeletonData = data; }
        public SkeletonData SkeletonData { get; private set; }
    }

    public class Skeleton
    {
        readonly Dictionary<string, Bone> bones = new Dictionary<string, Bone>();
        internal object Owner;
        public Skeleton(SkeletonData data) { Data = data; R = G = B = A = 1f; }
        public SkeletonData Data { get; private set; }
        public float R { get; set; }
        public float G { get; set; }
        public float B { get; set; }
        public float A { get; set; }
        public bool FlipX { get; set; }
        public void SetColor(Color c) { R = c.r; G = c.g; B = c.b; A = c.a; }
        public void SetToSetupPose() { }
        public Bone FindBone(string name)
        {
            Bone b;
            if (!bones.TryGetValue(name, out b)) bones[name] = b = new Bone(name);
            return b;
        }
    }

    public class TrackEntry
    {
        public int TrackIndex { get; internal set; }
        public SpineAnimation Animation { get; internal set; }
        public bool Loop { get; internal set; }
        public float Delay { get; internal set; }      // for a queued entry: seconds after the previous entry's start
        public float TrackTime { get; internal set; }
        public float AnimationEnd { get { return Animation.Duration; } }
        internal TrackEntry Next;
    }

    // Tracks hold a current entry and a queue; a non-looping entry ends after its animation's duration,
    // a queued entry starts once the current one has run for its delay. End is raised for each entry that stops.
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);
        public event TrackEntryDelegate End;
        public event TrackEntryEventDelegate Event;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();
        public AnimationState(AnimationStateData data) { Data = data; }
        public AnimationStateData Data { get; private set; }

        public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry e = NewEntry(trackIndex, animationName, loop);
            SetCurrent(trackIndex, e);
            return e;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry e = NewEntry(trackIndex, animationName, loop);
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null) { SetCurrent(trackIndex, e); return e; }
            while (last.Next != null) last = last.Next;
            last.Next = e;
            float d = last.AnimationEnd;   // a delay <= 0 counts from the end of the previous entry (of its current loop)
            if (delay <= 0) delay += last.Loop ? d * (1 + (int)(last.TrackTime / d)) : Math.Max(d, last.TrackTime);
            e.Delay = Math.Max(0, delay);
            return e;
        }

        public void ClearTrack(int trackIndex) { SetCurrent(trackIndex, null); }
        public void ClearTracks() { for (int i = 0; i < tracks.Count; i++) ClearTrack(i); }

        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry e = tracks[i];
                if (e == null) continue;
                e.TrackTime += delta;
                TrackEntry n = e.Next;
                if (n != null && e.TrackTime >= n.Delay)
                {
                    n.TrackTime = e.TrackTime - n.Delay;
                    SetCurrent(i, n);
                }
                else if (n == null && !e.Loop && e.TrackTime >= e.AnimationEnd) SetCurrent(i, null);
            }
        }

        TrackEntry NewEntry(int trackIndex, string animationName, bool loop)
        {
            SpineAnimation a = Data.SkeletonData.FindAnimation(animationName);
            if (a == null) throw new ArgumentException("Animation not found: " + animationName);
            return new TrackEntry { TrackIndex = trackIndex, Animation = a, Loop = loop };
        }

        void SetCurrent(int trackIndex, TrackEntry e)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            TrackEntry old = tracks[trackIndex];
            tracks[trackIndex] = e;
            if (old != null && End != null) End(old);
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        Skeleton sk;
        public Skeleton skeleton { get { Own(); return sk; } }
        public Skeleton Skeleton { get { return skeleton; } }
        // A copy made by Instantiate starts out sharing the original's skeleton; it gets its own on first use,
        // as Unity builds them anew for the copy.
        protected void Own() { if (sk == null || !ReferenceEquals(sk.Owner, this)) Initialize(); }
        protected virtual void Initialize() { sk = new Skeleton(new SkeletonData()) { Owner = this }; }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public float timeScale = 1f;
        Spine.AnimationState st;
        public Spine.AnimationState state { get { Own(); return st; } }
        public Spine.AnimationState AnimationState { get { return state; } }
        protected override void Initialize() { base.Initialize(); st = new Spine.AnimationState(new AnimationStateData(skeleton.Data)); }
        public string AnimationName { get { TrackEntry e = state.GetCurrent(0); return e == null ? null : e.Animation.Name; } }
        void Update() { state.Update(Time.deltaTime * timeScale); }
    }

    public class SkeletonUtility : MonoBehaviour { }
}
