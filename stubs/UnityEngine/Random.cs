// Engine stand-in (not Unity's code): Random, the engine's static random number source.
using System;

namespace UnityEngine
{
    /// <summary>All members draw from one System.Random, created once; InitState reseeds it.</summary>
    public static class Random
    {
        private static System.Random s_Rng = new System.Random();

        public static void InitState(int seed)
        {
            s_Rng = new System.Random(seed);
        }

        /// <summary>Uniform in [0, 1], both ends included (2^24 + 1 evenly spaced values).</summary>
        public static float value
        {
            get { return s_Rng.Next(0, 16777217) / 16777216f; }
        }

        /// <summary>Uniform float in [min, max], both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>Int in [min, max): max is excluded; min when they are equal; in (max, min] when max &lt; min.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return (int)(min + s_Rng.NextInt64((long)max - min));
            return (int)(min - s_Rng.NextInt64((long)min - max));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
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
                    Vector3 p = insideUnitSphere;
                    float sq = p.sqrMagnitude;
                    if (sq > 1e-6f) return p / MathF.Sqrt(sq);
                }
            }
        }

        /// <summary>Uniformly distributed unit quaternion.</summary>
        public static Quaternion rotation
        {
            get
            {
                float u1 = value;
                float a = 2f * MathF.PI * value;
                float b = 2f * MathF.PI * value;
                float s1 = MathF.Sqrt(1f - u1);
                float s2 = MathF.Sqrt(u1);
                return new Quaternion(s1 * MathF.Sin(a), s1 * MathF.Cos(a), s2 * MathF.Sin(b), s2 * MathF.Cos(b));
            }
        }
    }
}
