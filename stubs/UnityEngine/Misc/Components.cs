// Stand-in for UnityEngine's AudioSource, Animator/AnimatorStateInfo, Light, Rigidbody, Canvas and
// RectTransform (Unity engine is not available here): no sound, animation, light or physics;
// each component keeps its state.
using System;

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

        public float speed = 1f;

        public void Play(string stateName) { state = stateName; }
        public void Play(string stateName, int layer) { state = stateName; }
        public void Stop() { }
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
