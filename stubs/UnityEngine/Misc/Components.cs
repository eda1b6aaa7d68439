// Stand-in for UnityEngine's AudioSource, Animator/AnimatorStateInfo, Light, Rigidbody, Canvas and
// RectTransform (Unity engine is not available here): no sound, light or physics, nothing drawn;
// each component keeps its state. An Animator runs the clip of its state over game time times its speed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool playing, paused;
        float started, pausedAt;

        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute;

        // Playing from Play() until Stop(), or until a non-looping clip's length has passed in game time.
        public bool isPlaying => playing && !paused && clip != null && (loop || time < clip.length);
        public float time => playing ? Math.Max(0f, (paused ? pausedAt : Time.time) - started) * pitch : 0f;

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay) { playing = true; paused = false; started = Time.time + delay; }
        public void Pause() { if (!paused) { paused = true; pausedAt = Time.time; } }
        public void UnPause() { if (paused) { paused = false; started += Time.time - pausedAt; } }
        public void Stop() { playing = paused = false; }
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name) =>
            state != null && (name == state || name == "Base." + state || name == "Base Layer." + state);
    }

    public class Animator : Behaviour
    {
        string state;
        AnimationClip playing;
        float time;
        int next;
        // the controller's states, each a clip named after it (a prefab's "state" lines); the first is the default
        internal List<AnimationClip> eStates = new List<AnimationClip>();

        public float speed = 1f;

        public void Play(string stateName)
        {
            state = stateName;
            playing = eStates.FirstOrDefault(c => c.name == stateName);
            time = 0f;
            next = 0;
        }
        public void Play(string stateName, int layer) { Play(stateName); }
        public void Stop() { playing = null; }

        void OnEnable() { if (eStates.Count > 0) Play(eStates[0].name); }
        void OnDisable() { playing = null; }

        void Update()
        {
            if (playing != null && Animation.Step(this, playing, ref time, ref next, Time.deltaTime * speed, () => playing)) playing = null;
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = state };
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
    }

    public class Rigidbody : Component
    {
        public bool freezeRotation;
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }

    // Anchors sit at the parent's centre, so the anchored position is the local position.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }
}
