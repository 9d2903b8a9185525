// Stand-in for the Unity engine, written for this project: the maths types and helpers that the
// scripts call (vectors, rotations, colours, Mathf, Random). Not the engine's code.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Has no == or != operator, unlike Unity, whose Vector2 compares two vectors approximately
    /// with ==.
    /// </summary>
    public struct Vector2 : IEquatable<Vector2>
    {
        public float x, y;
        public Vector2(float p_x, float p_y) { x = p_x; y = p_y; }
        public bool Equals(Vector2 p_other) => x == p_other.x && y == p_other.y;
        public override bool Equals(object p_other) => p_other is Vector2 l_v && Equals(l_v);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public float x, y, z;
        public Vector3(float p_x, float p_y, float p_z) { x = p_x; y = p_y; z = p_z; }
        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 forward => new(0, 0, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
        /// <summary>
        /// Where either vector is zero, normalized gives zero, the dot is 0 and the result is 90
        /// degrees, unlike Unity, which returns 0 in that case.
        /// </summary>
        public static float Angle(Vector3 a, Vector3 b)
        {
            float l_dot = Dot(a.normalized, b.normalized);
            return MathF.Acos(Math.Clamp(l_dot, -1f, 1f)) * Mathf.Rad2Deg;
        }
        public bool Equals(Vector3 p_other) => x == p_other.x && y == p_other.y && z == p_other.z;
        public override bool Equals(object p_other) => p_other is Vector3 l_v && Equals(l_v);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float p_x, float p_y, float p_z, float p_w) { x = p_x; y = p_y; z = p_z; w = p_w; }
        public static Quaternion identity => new(0, 0, 0, 1);

        public static Quaternion AngleAxis(float p_angle, Vector3 p_axis)
        {
            float l_half = p_angle * Mathf.Deg2Rad * 0.5f;
            Vector3 l_v = p_axis.normalized * MathF.Sin(l_half);
            return new Quaternion(l_v.x, l_v.y, l_v.z, MathF.Cos(l_half));
        }

        /// <summary>Z first, then X, then Y, as the engine composes Euler angles.</summary>
        public static Quaternion Euler(Vector3 p_euler) =>
            AngleAxis(p_euler.y, Vector3.up) * AngleAxis(p_euler.x, new Vector3(1, 0, 0)) * AngleAxis(p_euler.z, Vector3.forward);

        public static Quaternion LookRotation(Vector3 p_forward)
        {
            Vector3 l_f = p_forward.normalized;
            // A zero forward gives identity without any message, unlike Unity, which also gives
            // identity but logs that the viewing vector is zero.
            if (l_f == Vector3.zero) return identity;
            return Euler(new Vector3(-MathF.Asin(l_f.y) * Mathf.Rad2Deg, MathF.Atan2(l_f.x, l_f.z) * Mathf.Rad2Deg, 0));
        }

        public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float l_dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (l_dot < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); l_dot = -l_dot; }
            float l_wa = 1 - t, l_wb = t;
            if (l_dot < 0.9995f)
            {
                float l_theta = MathF.Acos(l_dot), l_sin = MathF.Sin(l_theta);
                l_wa = MathF.Sin((1 - t) * l_theta) / l_sin;
                l_wb = MathF.Sin(t * l_theta) / l_sin;
            }
            Quaternion l_q = new(a.x * l_wa + b.x * l_wb, a.y * l_wa + b.y * l_wb, a.z * l_wa + b.z * l_wb, a.w * l_wa + b.w * l_wb);
            float l_n = MathF.Sqrt(l_q.x * l_q.x + l_q.y * l_q.y + l_q.z * l_q.z + l_q.w * l_q.w);
            return new Quaternion(l_q.x / l_n, l_q.y / l_n, l_q.z / l_n, l_q.w / l_n);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 l_u = new(q.x, q.y, q.z);
            Vector3 l_t = 2f * Vector3.Cross(l_u, v);
            return v + q.w * l_t + Vector3.Cross(l_u, l_t);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float p_r, float p_g, float p_b, float p_a = 1f) { r = p_r; g = p_g; b = p_b; a = p_a; }
        public static Color white => new(1, 1, 1);
        public static Color black => new(0, 0, 0);
        public static Color red => new(1, 0, 0);
        public static Color blue => new(0, 0, 1);
        public static Color yellow => new(1, 0.92f, 0.016f);
        public static Color magenta => new(1, 0, 1);
        public static Color operator *(Color c, float d) => new(c.r * d, c.g * d, c.b * d, c.a * d);
        public static Color operator /(Color c, float d) => new(c.r / d, c.g / d, c.b / d, c.a / d);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;
        public static float Clamp01(float p_value) => Math.Clamp(p_value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float SmoothStep(float p_from, float p_to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return p_to * t + p_from * (1f - t);
        }
        public static float PingPong(float t, float p_length)
        {
            float l_repeat = t - MathF.Floor(t / (p_length * 2f)) * p_length * 2f;
            return p_length - MathF.Abs(l_repeat - p_length);
        }
    }

    public static class Random
    {
        private static System.Random s_random = new();
        /// <summary>
        /// Seeds System.Random, so a given seed yields a different sequence of numbers than the
        /// same seed gives in Unity, whose generator is a different algorithm.
        /// </summary>
        public static void InitState(int p_seed) => s_random = new System.Random(p_seed);
        /// <summary>The maximum is excluded.</summary>
        public static int Range(int p_min, int p_max) => p_max <= p_min ? p_min : s_random.Next(p_min, p_max);
        /// <summary>The maximum is included.</summary>
        public static float Range(float p_min, float p_max) => p_min + (p_max - p_min) * (float)(s_random.Next(0, int.MaxValue) / (double)(int.MaxValue - 1));
    }
}
