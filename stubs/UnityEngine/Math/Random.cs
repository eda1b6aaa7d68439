// Stand-in for UnityEngine's Random (Unity engine is not available here): a deterministic
// System.Random, re-seeded whenever `seed` is set.
namespace UnityEngine
{
    public static class Random
    {
        static int currentSeed;
        static System.Random rng = new System.Random(0);

        public static int seed
        {
            get => currentSeed;
            set { currentSeed = value; rng = new System.Random(value); }
        }

        public static void InitState(int value) => seed = value;

        public static float value => (float)rng.NextDouble();

        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
