// Engine stand-in: Random (headless replacement for Unity's type of the same name).
namespace UnityEngine
{
    public static class Random
    {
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

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = insideUnitSphere;
                    float sq = v.sqrMagnitude;
                    if (sq > 1e-6f) return v / Mathf.Sqrt(sq);
                }
            }
        }

        public static Quaternion rotation
        {
            get
            {
                float u1 = value, u2 = value * 2f * Mathf.PI, u3 = value * 2f * Mathf.PI;
                float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
                return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
            }
        }
    }
}
