// Stand-in for the Unity engine's Random: Range over ints (max excluded) and floats (both ends included), backed by System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        // Shared generator; replace it (e.g. new System.Random(seed)) for a repeatable sequence.
        internal static System.Random generator = new System.Random();

        // A value between min and max that is never max itself; min when they are equal.
        // With min > max the result lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min == max)
                return min;
            if (min < max)
                return generator.Next(min, max);
            return (int)(min - generator.NextInt64(0, (long)min - max));
        }

        // A value between min and max, either end included.
        public static float Range(float min, float max)
        {
            // 2^24 + 1 evenly spaced steps across [0, 1], both ends reachable.
            const int steps = 1 << 24;
            float t = generator.Next(steps + 1) / (float)steps;
            return min + (max - min) * t;
        }
    }
}
