using System;
using UnityEngine;

namespace FSM
{
    /// <summary>
    /// Path and easing helpers for the move actions. t is the progress along a path, 0 at its
    /// start and 1 at its end.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Index of the sampled path point for progress t, clamped to [0, length - 1]: t = 0 gives
        /// the first point, t = 1 the last, e.g. t = 0.5 of 5 points gives index 2.
        /// </summary>
        public static int GetPathIndex(int length, float t)
        {
            if (length <= 0)
                return 0;

            return Math.Max(0, Math.Min((int)(t * (length - 1)), length - 1));
        }

        /// <summary>
        /// Point on a Catmull-Rom spline through points[1] .. points[Length - 2] for t in [0, 1);
        /// the first and last points are the end controls that shape the curve at its ends and are
        /// not passed through, so callers hold t below 1. Fewer than four points give a straight
        /// line from the first point to the last.
        /// </summary>
        public static Vector3 GetPathPosition(Vector3[] points, float t)
        {
            if (points == null || points.Length == 0)
                return Vector3.zero;

            if (points.Length < 4)
                return Vector3.Lerp(points[0], points[points.Length - 1], t);

            int sections = points.Length - 3;
            int current = Math.Max(0, Math.Min((int)Math.Floor(t * sections), sections - 1));
            float u = Mathf.Clamp01(t * sections - current);

            Vector3 a = points[current];
            Vector3 b = points[current + 1];
            Vector3 c = points[current + 2];
            Vector3 d = points[current + 3];

            return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
                + (2f * a - 5f * b + 4f * c - d) * (u * u)
                + (-a + c) * u
                + 2f * b);
        }

        /// <summary>
        /// Circular ease-in from start to end: slow at first, fastest at t = 1.
        /// </summary>
        public static float easeInCirc(float start, float end, float t)
        {
            end -= start;
            return -end * ((float)Math.Sqrt(1f - t * t) - 1f) + start;
        }
    }
}
