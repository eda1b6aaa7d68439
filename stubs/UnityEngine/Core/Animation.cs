// Stand-in for UnityEngine's legacy Animation (Unity engine is not available here): nothing is drawn; a
// playing clip runs over game time to its length and calls its events by name on the object (SendMessage,
// with the event's string parameter where it has one).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AnimationEvent { public string functionName, stringParameter; public float time; }

    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> list = new List<AnimationEvent>();
        public float length;
        public AnimationEvent[] events { get { return list.ToArray(); } }
        public void AddEvent(AnimationEvent evt) { list.Add(evt); }
    }

    public sealed class Animation : Behaviour
    {
        List<AnimationClip> clips = new List<AnimationClip>();
        AnimationClip playing;
        float time;
        int next;
        public AnimationClip clip;
        public bool playAutomatically = true;

        public bool isPlaying { get { return playing != null; } }
        public bool IsPlaying(string name) { return playing != null && playing.name == name; }
        public AnimationClip GetClip(string name) { return clips.FirstOrDefault(c => c.name == name); }
        public int GetClipCount() { return clips.Count; }
        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip.name != newName) { clip = Instantiate(clip); clip.name = newName; }
            clips.RemoveAll(c => c.name == newName);
            clips.Add(clip);
        }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation)
        {
            var c = GetClip(animation) ?? (clip != null && clip.name == animation ? clip : null);
            if (c == null || !gameObject.activeInHierarchy) return false;
            playing = c;
            time = 0f;
            next = 0;
            return true;
        }
        public void Stop() { playing = null; }

        void OnEnable() { if (playAutomatically && clip != null) Play(); }
        void OnDisable() { playing = null; }

        void Update()
        {
            if (playing != null && Step(this, playing, ref time, ref next, Time.deltaTime, () => playing)) playing = null;
        }

        // Moves clip c on by dt, calling the events passed while the player still plays it (playing() == c);
        // true when c has reached its end and is still the one playing.
        internal static bool Step(Behaviour player, AnimationClip c, ref float time, ref int next, float dt, System.Func<AnimationClip> playing)
        {
            time += dt;
            bool end = time >= c.length - 1e-4f;
            var evs = c.events.OrderBy(e => e.time).ToArray();
            while (next < evs.Length && (evs[next].time <= time + 1e-4f || end) && playing() == c && !player.eDead)
            {
                var e = evs[next++];
                player.gameObject.SendMessage(e.functionName, e.stringParameter);
            }
            return end && playing() == c;
        }
    }
}
