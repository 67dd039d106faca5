// Stand-in for Unity: Random for real over a seeded System.Random, so runs repeat exactly (fixed start seed 0;
// InitState/seed reseed; EngineHost.Reset reseeds with 0). Not Unity's own generator: the same seed gives other numbers than in Unity.
namespace UnityEngine
{
    public static partial class Random
    {
        static int s_Seed;
        static System.Random s_Rng = new System.Random(0);

        // Random keeps state only once used, so hooking the reset on first use is enough.
        static Random() { EngineHost.ResetHooks += () => InitState(0); }

        public static int seed
        {
            get => s_Seed;
            set => InitState(value);
        }

        public static void InitState(int seed)
        {
            s_Seed = seed;
            s_Rng = new System.Random(seed);
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => s_Rng.Next(0, 16777217) / 16777216f;

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>An int in [min, max): max excluded; min when both are equal; (max, min] when min is greater.</summary>
        public static int Range(int min, int max)
        {
            if (min < max) return s_Rng.Next(min, max);
            if (min > max) return min - s_Rng.Next(0, min - max);
            return min;
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    var p = insideUnitSphere;
                    float sq = p.sqrMagnitude;
                    if (sq > 1e-6f) return p / Mathf.Sqrt(sq);
                }
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        /// <summary>A uniformly distributed rotation.</summary>
        public static Quaternion rotation
        {
            get
            {
                float u1 = value, u2 = value * 2f * Mathf.PI, u3 = value * 2f * Mathf.PI;
                float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
                return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
            }
        }

        public static Color ColorHSV() => ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax) => ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax) =>
            ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax) =>
            ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f);

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax,
            float alphaMin, float alphaMax)
        {
            Color c = Color.HSVToRGB(Mathf.Lerp(hueMin, hueMax, value), Mathf.Lerp(saturationMin, saturationMax, value),
                Mathf.Lerp(valueMin, valueMax, value), true);
            c.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return c;
        }
    }
}
