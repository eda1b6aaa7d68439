// Stand-in for UnityEngine's AnimationCurve, Keyframe, Gradient and GradientColorKey (Unity engine is
// not available here): curves evaluated linearly between their keys.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public float Evaluate(float t)
        {
            // Null or empty keys fall back to a straight 0-to-1 curve in this stub, whereas Unity
            // evaluates a curve with no keys to 0.
            Keyframe[] k = keys != null && keys.Length > 0 ? keys : new[] { new Keyframe(0, 0), new Keyframe(1, 1) };
            if (t <= k[0].time) return k[0].value;
            for (int i = 1; i < k.Length; i++)
                if (t <= k[i].time)
                {
                    float span = k[i].time - k[i - 1].time;
                    return span <= 0 ? k[i].value : k[i - 1].value + (k[i].value - k[i - 1].value) * (t - k[i - 1].time) / span;
                }
            return k[k.Length - 1].value;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };

        public Color Evaluate(float t)
        {
            GradientColorKey[] k = colorKeys;
            if (k == null || k.Length == 0) return Color.white;
            if (t <= k[0].time) return k[0].color;
            for (int i = 1; i < k.Length; i++)
                if (t <= k[i].time)
                {
                    float span = k[i].time - k[i - 1].time;
                    return span <= 0 ? k[i].color : Color.Lerp(k[i - 1].color, k[i].color, (t - k[i - 1].time) / span);
                }
            return k[k.Length - 1].color;
        }
    }
}
