// Stand-in for the Unity engine: vectors, rotations, colours, curves and the maths helpers the scripts use.
using System.Globalization;

namespace UnityEngine
{
    /// <summary>A 2D vector of floats.</summary>
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);

        public float magnitude => (float)System.Math.Sqrt((double)x * x + (double)y * y);

        public Vector2 normalized => magnitude < 1e-5f ? zero : new Vector2(x / magnitude, y / magnitude);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
    }

    /// <summary>A 3D vector of floats, with Unity's left-handed axes (x right, y up, z forward).</summary>
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        public float sqrMagnitude => x * x + y * y + z * z;

        public float magnitude => (float)System.Math.Sqrt((double)x * x + (double)y * y + (double)z * z);

        public Vector3 normalized => magnitude < 1e-5f ? zero : this / magnitude;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        // Approximate, as in Unity, so that tiny rounding errors still compare equal.
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override bool Equals(object obj) => obj is Vector3 v && x == v.x && y == v.y && z == v.z;
        public override int GetHashCode() => System.HashCode.Combine(x, y, z);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            float la = a.magnitude;
            float lb = b.magnitude;
            if (la < 1e-5f || lb < 1e-5f)
            {
                return Lerp(a, b, t);
            }
            Vector3 da = a / la;
            Vector3 db = b / lb;
            float dot = Mathf.Clamp(Dot(da, db), -1f, 1f);
            if (dot > 0.9999f)
            {
                return Lerp(a, b, t);
            }
            // The unit direction perpendicular to da in the plane of the great circle towards db.
            Vector3 perp = dot < -0.9999f ? AnyPerpendicular(da) : (db - da * dot).normalized;
            float angle = (float)System.Math.Acos(dot) * t;
            Vector3 dir = da * (float)System.Math.Cos(angle) + perp * (float)System.Math.Sin(angle);
            return dir * (la + (lb - la) * t);
        }

        /// <summary>
        /// A unit vector perpendicular to the given non-zero vector, horizontal where it can be, so
        /// that a turn about face on the ground stays on the ground.
        /// </summary>
        internal static Vector3 AnyPerpendicular(Vector3 v)
        {
            Vector3 p = Cross(v, up);
            if (p.sqrMagnitude < 1e-6f * v.sqrMagnitude)
            {
                p = Cross(v, right);
            }
            return p.normalized;
        }

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vector3 Cross(Vector3 a, Vector3 b)
            => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public override string ToString()
            => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    /// <summary>A rotation stored as a unit quaternion.</summary>
    public struct Quaternion
    {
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

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        // Hamilton product: a * b rotates by b first, then by a.
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v' = v + 2w(u x v) + 2u x (u x v), with u the vector part.
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 c = Vector3.Cross(u, v);
            return v + c * (2f * q.w) + Vector3.Cross(u, c) * 2f;
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            double half = angle * Mathf.Deg2Rad * 0.5;
            float s = (float)System.Math.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)System.Math.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        // Unity's order: z first, then x, then y.
        public static Quaternion Euler(float x, float y, float z)
            => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public Vector3 eulerAngles
        {
            get
            {
                // Rotation matrix entries needed for R = Ry * Rx * Rz.
                double m00 = 1.0 - 2.0 * ((double)y * y + (double)z * z);
                double m02 = 2.0 * ((double)x * z + (double)w * y);
                double m10 = 2.0 * ((double)x * y + (double)w * z);
                double m11 = 1.0 - 2.0 * ((double)x * x + (double)z * z);
                double m12 = 2.0 * ((double)y * z - (double)w * x);
                double m20 = 2.0 * ((double)x * z - (double)w * y);
                double m22 = 1.0 - 2.0 * ((double)x * x + (double)y * y);
                double sx = System.Math.Clamp(-m12, -1.0, 1.0);
                double ex = System.Math.Asin(sx);
                double ey, ez;
                if (System.Math.Abs(sx) > 0.99999)
                {
                    // Gimbal lock: only y - z (or y + z) is defined, so put it all in y.
                    ey = System.Math.Atan2(-m20, m00);
                    ez = 0.0;
                }
                else
                {
                    ey = System.Math.Atan2(m02, m22);
                    ez = System.Math.Atan2(m10, m11);
                }
                return new Vector3(Wrap360(ex), Wrap360(ey), Wrap360(ez));
            }
        }

        private static float Wrap360(double radians)
        {
            float d = (float)(radians * (180.0 / System.Math.PI));
            d %= 360f;
            // "<=" so that -0 also becomes 360 and then 0.
            if (d <= 0f)
            {
                d += 360f;
            }
            return d >= 360f ? 0f : d;
        }

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        public static Quaternion LookRotation(Vector3 forward, Vector3 up)
        {
            Vector3 f = forward.normalized;
            if (f.sqrMagnitude < 0.5f)
            {
                // A zero forward gives the identity here with no console message, while Unity
                // returns the identity and also logs that the look rotation viewing vector is
                // zero.
                return identity;
            }
            Vector3 r = Vector3.Cross(up, f).normalized;
            if (r.sqrMagnitude < 0.5f)
            {
                r = Vector3.AnyPerpendicular(f);
            }
            Vector3 u = Vector3.Cross(f, r);

            // Basis matrix columns are r, u, f; convert with Shepperd's method.
            float m00 = r.x, m01 = u.x, m02 = f.x;
            float m10 = r.y, m11 = u.y, m12 = f.y;
            float m20 = r.z, m21 = u.z, m22 = f.z;
            float trace = m00 + m11 + m22;
            if (trace > 0f)
            {
                float s = (float)System.Math.Sqrt(trace + 1f) * 2f;
                return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            if (m00 > m11 && m00 > m22)
            {
                float s = (float)System.Math.Sqrt(1f + m00 - m11 - m22) * 2f;
                return new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            if (m11 > m22)
            {
                float s = (float)System.Math.Sqrt(1f + m11 - m00 - m22) * 2f;
                return new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            float s2 = (float)System.Math.Sqrt(1f + m22 - m00 - m11) * 2f;
            return new Quaternion((m02 + m20) / s2, (m12 + m21) / s2, 0.25f * s2, (m10 - m01) / s2);
        }

    }

    /// <summary>Float maths helpers.</summary>
    public static class Mathf
    {
        public const float PI = (float)System.Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Abs(float f) => System.Math.Abs(f);
        public static int Abs(int i) => System.Math.Abs(i);
        public static float Clamp(float value, float min, float max) => value < min ? min : (value > max ? max : value);
        public static int Clamp(int value, int min, int max) => value < min ? min : (value > max ? max : value);
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Round(float f) => (float)System.Math.Round(f);
        public static int FloorToInt(float f) => (int)System.Math.Floor(f);
        public static int CeilToInt(float f) => (int)System.Math.Ceiling(f);
        public static float Cos(float f) => (float)System.Math.Cos(f);
        public static float Tan(float f) => (float)System.Math.Tan(f);
        public static float Sqrt(float f) => (float)System.Math.Sqrt(f);
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Max(float a, float b) => a > b ? a : b;
    }

    /// <summary>Repeatable random numbers (fixed seed unless reseeded).</summary>
    public static class Random
    {
        // A fixed seed, so that a run is repeatable.
        private static readonly System.Random rng = new System.Random(12345);

        /// <summary>
        /// Unlike Unity, whose generator is seeded randomly when the application starts, this
        /// sequence is the same on every run. Both ends can be returned, as in Unity's float Range.
        /// </summary>
        public static float Range(float min, float max)
        {
            // 2^24 + 1 evenly spaced steps so both ends can be returned.
            float t = rng.Next(0, 16777217) / 16777216f;
            return min + (max - min) * t;
        }
    }

    /// <summary>An RGBA colour with float channels in 0..1.</summary>
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color clear => new Color(0f, 0f, 0f, 0f);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

    /// <summary>An RGBA colour with byte channels in 0..255.</summary>
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    /// <summary>A colour at a point (0..1) along a gradient.</summary>
    [System.Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    /// <summary>A colour gradient, linear between its keys.</summary>
    [System.Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];

        public Color Evaluate(float time)
        {
            if (colorKeys.Length == 0)
            {
                return Color.white;
            }
            int i = AnimationCurve.Segment(System.Array.ConvertAll(colorKeys, k => k.time), time, out float t);
            // The alpha here comes from the colour keys' own alpha. Unity ignores a colour key's
            // alpha and takes a gradient's alpha from separate alpha keys, which this stub does
            // not have.
            return Color.Lerp(colorKeys[i].color, colorKeys[System.Math.Min(i + 1, colorKeys.Length - 1)].color, t);
        }
    }

    /// <summary>A value at a point in time on an animation curve.</summary>
    [System.Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>A curve of values over time, linear between its keys.</summary>
    [System.Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            int i = Segment(System.Array.ConvertAll(keys, k => k.time), time, out float t);
            // This stub always runs in a straight line between keys. Unity interpolates with each
            // key's tangents, so keys made with Keyframe(time, value), whose tangents are zero,
            // ease in and out there. Only curves whose tangents match the slope, such as those
            // from Linear, run straight in Unity.
            return keys[i].value + (keys[System.Math.Min(i + 1, keys.Length - 1)].value - keys[i].value) * t;
        }

        /// <summary>
        /// The last key at or before the time (keys in time order), and the fraction of the way to
        /// the next; before the first key or after the last the fraction is 0.
        /// </summary>
        internal static int Segment(float[] times, float time, out float t)
        {
            int i = 0;
            while (i < times.Length - 1 && time >= times[i + 1])
            {
                i++;
            }
            t = i < times.Length - 1 && time > times[i] ? (time - times[i]) / (times[i + 1] - times[i]) : 0f;
            return i;
        }
    }
}
