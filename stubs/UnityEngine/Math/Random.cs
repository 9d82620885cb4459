// Engine stand-in: Random (headless replacement for Unity's type of the same name).
namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// Runs always start from this fixed seed, unlike Unity, which seeds differently each
        /// launch.
        /// </summary>
        const int DefaultSeed = 12345;
        static System.Random rng;
        static int currentSeed;

        static Random() { Reset(); }

        internal static void Reset() { seed = DefaultSeed; }

        public static int seed
        {
            get { return currentSeed; }
            set { currentSeed = value; rng = new System.Random(value); }
        }

        // Inclusive [0, 1].
        public static float value { get { return rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        public static int Range(int min, int max)
        {
            if (min < max) return rng.Next(min, max);
            if (min == max) return min;
            return (int)(min - rng.NextInt64(0, (long)min - max));
        }
    }
}
