// Stand-in for UnityEngine.Random (Unity engine, not available here): global pseudo-random numbers.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        // In [0, 1], both ends included.
        public static float value => rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            return minInclusive < maxExclusive ? rng.Next(minInclusive, maxExclusive) : minInclusive;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * 2.0 * Math.PI, radius = Math.Sqrt(value);
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }
    }
}
