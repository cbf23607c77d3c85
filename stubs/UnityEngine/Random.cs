// Stand-in for Unity's Random: Range(int,int) excludes the maximum, Range(float,float) includes both ends.
using System;

namespace UnityEngine
{
    public static class Random
    {
        const int Steps = 1 << 24;
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // [0, 1], both ends included.
        public static float value => rng.Next(Steps + 1) / (float)Steps;

        public static int Range(int minInclusive, int maxExclusive) { return minInclusive < maxExclusive ? rng.Next(minInclusive, maxExclusive) : minInclusive; }

        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * 2.0 * Math.PI, radius = Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }
    }
}
