// Stand-in for the Unity engine's Vector3: a 3D vector of floats with Unity's operators, helpers and approximate equality.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector3 : IEquatable<Vector3>
    {
        // Unity treats vectors shorter than this as zero when normalizing or rotating.
        private const float ZeroLength = 1e-5f;
        // Two vectors closer than this (squared distance) compare equal with ==, as in Unity (1e-5 squared, in float).
        private const float EqualityThresholdSq = 9.99999944E-11f;

        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y)
        {
            this.x = x;
            this.y = y;
            this.z = 0f;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
        public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

        public float sqrMagnitude
        {
            get { return x * x + y * y + z * z; }
        }

        public float magnitude
        {
            get { return (float)Math.Sqrt(x * x + y * y + z * z); }
        }

        // Unit-length copy; the zero vector for anything shorter than 1e-5.
        public Vector3 normalized
        {
            get
            {
                float len = magnitude;
                return len > ZeroLength ? this / len : zero;
            }
        }

        public void Normalize()
        {
            this = normalized;
        }

        public void Set(float newX, float newY, float newZ)
        {
            x = newX;
            y = newY;
            z = newZ;
        }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(
                a.y * b.z - a.z * b.y,
                a.z * b.x - a.x * b.z,
                a.x * b.y - a.y * b.x);
        }

        // Component-wise product.
        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        // Linear interpolation with t limited to [0, 1].
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(
                a.x + (b.x - a.x) * t,
                a.y + (b.y - a.y) * t,
                a.z + (b.z - a.z) * t);
        }

        // Turns the direction of current toward target by at most maxRadiansDelta radians, and moves its
        // length toward target's length by at most maxMagnitudeDelta. If either vector is (nearly) zero,
        // or both already point the same way, it only steps the point toward target.
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            float fromLen = current.magnitude;
            float toLen = target.magnitude;
            if (fromLen <= ZeroLength || toLen <= ZeroLength)
                return MoveTowards(current, target, maxMagnitudeDelta);

            Vector3 fromDir = current / fromLen;
            Vector3 toDir = target / toLen;
            float cos = Dot(fromDir, toDir);
            if (cos > 1f - ZeroLength)
                return MoveTowards(current, target, maxMagnitudeDelta);

            Vector3 axis;
            float turn;
            if (cos < -1f + ZeroLength)
            {
                // Opposite directions: any perpendicular axis works; pick one the way Unity does.
                axis = AnyPerpendicular(fromDir);
                turn = maxRadiansDelta;
            }
            else
            {
                axis = Cross(fromDir, toDir).normalized;
                turn = Math.Min(maxRadiansDelta, (float)Math.Acos(cos));
            }

            Vector3 dir = RotateAroundAxis(fromDir, axis, turn);
            float lenDiff = toLen - fromLen;
            float newLen = lenDiff > 0f
                ? fromLen + Math.Min(lenDiff, maxMagnitudeDelta)
                : fromLen - Math.Min(-lenDiff, maxMagnitudeDelta);
            return dir * newLen;
        }

        // Moves point current toward target by at most maxDistanceDelta.
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 diff = target - current;
            float dist = diff.magnitude;
            if (dist <= maxDistanceDelta || dist == 0f)
                return target;
            return current + diff / dist * maxDistanceDelta;
        }

        // A unit vector perpendicular to unit vector n.
        private static Vector3 AnyPerpendicular(Vector3 n)
        {
            if (Math.Abs(n.z) > 0.70710678f)
            {
                float k = 1f / (float)Math.Sqrt(n.y * n.y + n.z * n.z);
                return new Vector3(0f, -n.z * k, n.y * k);
            }
            else
            {
                float k = 1f / (float)Math.Sqrt(n.x * n.x + n.y * n.y);
                return new Vector3(-n.y * k, n.x * k, 0f);
            }
        }

        // Rodrigues' rotation of v by angle radians about unit axis k.
        private static Vector3 RotateAroundAxis(Vector3 v, Vector3 k, float angle)
        {
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            return v * c + Cross(k, v) * s + k * (Dot(k, v) * (1f - c));
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator -(Vector3 a)
        {
            return new Vector3(-a.x, -a.y, -a.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 operator *(float d, Vector3 a)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 operator /(Vector3 a, float d)
        {
            return new Vector3(a.x / d, a.y / d, a.z / d);
        }

        public static bool operator ==(Vector3 lhs, Vector3 rhs)
        {
            return (lhs - rhs).sqrMagnitude < EqualityThresholdSq;
        }

        public static bool operator !=(Vector3 lhs, Vector3 rhs)
        {
            return !(lhs == rhs);
        }

        public bool Equals(Vector3 other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
        }

        public override bool Equals(object other)
        {
            return other is Vector3 && Equals((Vector3)other);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }
}
