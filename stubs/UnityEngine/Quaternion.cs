// Stand-in for the Unity engine's Quaternion: a rotation stored as (x, y, z, w), with Unity's conventions (Euler order Z, X, Y; degrees).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Quaternion : IEquatable<Quaternion>
    {
        // Rotations whose dot product is above 1 - this are considered the same (as Unity's == does).
        private const float SameRotationEpsilon = 0.000001f;
        private const float ZeroLength = 1e-5f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        // The rotation as angles in degrees about x, y and z (applied z first, then x, then y), each in [0, 360).
        public Vector3 eulerAngles
        {
            get
            {
                // Rotation matrix entries needed for the Z-X-Y decomposition (m[row][col]).
                float m00 = 1f - 2f * (y * y + z * z);
                float m01 = 2f * (x * y - w * z);
                float m02 = 2f * (x * z + w * y);
                float m10 = 2f * (x * y + w * z);
                float m11 = 1f - 2f * (x * x + z * z);
                float m12 = 2f * (y * z - w * x);
                float m22 = 1f - 2f * (x * x + y * y);

                // For R = Ry * Rx * Rz: m12 = -sin(ax), m02/m22 = tan(ay), m10/m11 = tan(az).
                double ax, ay, az;
                if (m12 < 0.99999f && m12 > -0.99999f)
                {
                    ax = Math.Asin(-m12);
                    ay = Math.Atan2(m02, m22);
                    az = Math.Atan2(m10, m11);
                }
                else if (m12 <= -0.99999f)
                {
                    // Looking straight down the gimbal: fold the whole yaw/roll into y.
                    ax = Math.PI * 0.5;
                    ay = Math.Atan2(m01, m00);
                    az = 0.0;
                }
                else
                {
                    ax = -Math.PI * 0.5;
                    ay = Math.Atan2(-m01, m00);
                    az = 0.0;
                }
                return new Vector3(ToPositiveDegrees(ax), ToPositiveDegrees(ay), ToPositiveDegrees(az));
            }
        }

        // Radians to degrees in [0, 360); values within a hair (1e-4 rad) below 0 or 2*pi are left alone, as Unity does.
        private static float ToPositiveDegrees(double radians)
        {
            const double tolerance = 0.0001;
            if (radians < -tolerance)
                radians += 2.0 * Math.PI;
            else if (radians > 2.0 * Math.PI - tolerance)
                radians -= 2.0 * Math.PI;
            return (float)(radians * (180.0 / Math.PI)) + 0f; // + 0f turns -0 into 0
        }

        // Rotation of z degrees about z, then x degrees about x, then y degrees about y.
        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * Mathf.Deg2Rad * 0.5;
            double hy = y * Mathf.Deg2Rad * 0.5;
            double hz = z * Mathf.Deg2Rad * 0.5;
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);
            // Product qy * qx * qz expanded.
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        // Rotation of angle degrees about axis (axis need not be unit length; zero gives identity).
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            if (n == Vector3.zero)
                return identity;
            double half = angle * Mathf.Deg2Rad * 0.5;
            float s = (float)Math.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        }

        // Shortest rotation turning direction fromDirection onto toDirection.
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 a = fromDirection.normalized;
            Vector3 b = toDirection.normalized;
            if (a == Vector3.zero || b == Vector3.zero)
                return identity;
            float cos = Vector3.Dot(a, b);
            if (cos < -1f + ZeroLength)
            {
                // Half turn about any axis perpendicular to a.
                Vector3 axis = Vector3.Cross(Vector3.right, a);
                if (axis.sqrMagnitude < ZeroLength)
                    axis = Vector3.Cross(Vector3.up, a);
                axis = axis.normalized;
                return new Quaternion(axis.x, axis.y, axis.z, 0f);
            }
            Vector3 c = Vector3.Cross(a, b);
            return Normalized(new Quaternion(c.x, c.y, c.z, 1f + cos));
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        // Rotation whose local z axis points along forward and whose local y axis leans toward upwards.
        // If upwards is zero or parallel to forward, falls back to the plain turn from +z onto forward;
        // a zero forward gives identity.
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            float fLen = forward.magnitude;
            if (fLen < ZeroLength)
                return identity; // Unity also logs "Look rotation viewing vector is zero" here.
            Vector3 zAxis = forward / fLen;
            Vector3 xAxis = Vector3.Cross(upwards, zAxis);
            float xLen = xAxis.magnitude;
            if (xLen < ZeroLength)
                return FromToRotation(Vector3.forward, zAxis);
            xAxis = xAxis / xLen;
            Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
            return FromBasis(xAxis, yAxis, zAxis);
        }

        // Quaternion of the rotation matrix whose columns are the given orthonormal axes.
        private static Quaternion FromBasis(Vector3 c0, Vector3 c1, Vector3 c2)
        {
            float m00 = c0.x, m01 = c1.x, m02 = c2.x;
            float m10 = c0.y, m11 = c1.y, m12 = c2.y;
            float m20 = c0.z, m21 = c1.z, m22 = c2.z;
            float trace = m00 + m11 + m22;
            Quaternion q;
            if (trace > 0f)
            {
                float r = (float)Math.Sqrt(trace + 1f);
                float s = 0.5f / r;
                q = new Quaternion((m21 - m12) * s, (m02 - m20) * s, (m10 - m01) * s, 0.5f * r);
            }
            else if (m00 >= m11 && m00 >= m22)
            {
                float r = (float)Math.Sqrt(m00 - m11 - m22 + 1f);
                float s = 0.5f / r;
                q = new Quaternion(0.5f * r, (m10 + m01) * s, (m20 + m02) * s, (m21 - m12) * s);
            }
            else if (m11 >= m22)
            {
                float r = (float)Math.Sqrt(m11 - m22 - m00 + 1f);
                float s = 0.5f / r;
                q = new Quaternion((m01 + m10) * s, 0.5f * r, (m21 + m12) * s, (m02 - m20) * s);
            }
            else
            {
                float r = (float)Math.Sqrt(m22 - m00 - m11 + 1f);
                float s = 0.5f / r;
                q = new Quaternion((m02 + m20) * s, (m12 + m21) * s, 0.5f * r, (m10 - m01) * s);
            }
            return Normalized(q);
        }

        // Normalized linear blend from a to b along the shorter arc; t is limited to [0, 1].
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            return Nlerp(a, b, t);
        }

        // Turns from toward to by at most maxDegreesDelta degrees (a negative value turns away).
        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = AngleBetween(from, to);
            if (angle == 0f)
                return to;
            return SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / angle));
        }

        private static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        // Angle in degrees between two rotations.
        private static float AngleBetween(Quaternion a, Quaternion b)
        {
            float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
            if (dot > 1f - SameRotationEpsilon)
                return 0f;
            return (float)(Math.Acos(dot) * 2.0 * (180.0 / Math.PI));
        }

        private static Quaternion Nlerp(Quaternion a, Quaternion b, float t)
        {
            float sign = Dot(a, b) < 0f ? -1f : 1f;
            float u = 1f - t;
            float v = t * sign;
            return Normalized(new Quaternion(
                a.x * u + b.x * v,
                a.y * u + b.y * v,
                a.z * u + b.z * v,
                a.w * u + b.w * v));
        }

        // Constant-speed interpolation along the shorter arc; t is not limited.
        private static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            float cos = Dot(a, b);
            if (cos < 0f)
            {
                cos = -cos;
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            if (cos > 0.9995f)
                return Nlerp(a, b, t);
            double theta = Math.Acos(cos);
            double sinTheta = Math.Sin(theta);
            float wa = (float)(Math.Sin((1.0 - t) * theta) / sinTheta);
            float wb = (float)(Math.Sin(t * theta) / sinTheta);
            return Normalized(new Quaternion(
                a.x * wa + b.x * wb,
                a.y * wa + b.y * wb,
                a.z * wa + b.z * wb,
                a.w * wa + b.w * wb));
        }

        private static Quaternion Normalized(Quaternion q)
        {
            float len = (float)Math.Sqrt(Dot(q, q));
            if (len < float.Epsilon)
                return identity;
            return new Quaternion(q.x / len, q.y / len, q.z / len, q.w / len);
        }

        // Composition: applying the result rotates by rhs first, then by lhs.
        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        // Rotates point by rotation.
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            // v' = v + w*t + q x t, with t = 2 (q x v), where q is the vector part.
            Vector3 q = new Vector3(rotation.x, rotation.y, rotation.z);
            Vector3 t = Vector3.Cross(q, point) * 2f;
            return point + t * rotation.w + Vector3.Cross(q, t);
        }

        // Same rotation (up to float noise), including q and -q.
        public static bool operator ==(Quaternion lhs, Quaternion rhs)
        {
            return Dot(lhs, rhs) > 1f - SameRotationEpsilon;
        }

        public static bool operator !=(Quaternion lhs, Quaternion rhs)
        {
            return !(lhs == rhs);
        }

        public bool Equals(Quaternion other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        }

        public override bool Equals(object other)
        {
            return other is Quaternion && Equals((Quaternion)other);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
        }
    }
}
