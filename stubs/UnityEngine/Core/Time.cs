// Stand-in for UnityEngine's Time (Unity engine is not available here): one frame is 1/60 s of game time
// times timeScale; the clock advances only when Engine.Frame() runs, so runs repeat exactly.
namespace UnityEngine
{
    public static class Time
    {
        const float Step = 1f / 60f;
        internal static double now, unscaled;
        static float scale = 1f;

        public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }
        public static float deltaTime { get { return Step * scale; } }
        public static float unscaledDeltaTime { get { return Step; } }
        public static float fixedDeltaTime { get { return Step; } }
        public static float time { get { return (float)now; } }
        public static float unscaledTime { get { return (float)unscaled; } }
        public static float realtimeSinceStartup { get { return (float)unscaled; } }
        public static int frameCount { get; private set; }

        internal static void Advance() { now += (double)Step * scale; unscaled += Step; frameCount++; }
        internal static void Reset() { now = unscaled = 0; scale = 1f; frameCount = 0; }
    }
}
