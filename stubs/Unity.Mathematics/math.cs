// Stands in for Unity.Mathematics.math (package Unity.Mathematics).
using System;

namespace Unity.Mathematics
{
    /// <summary>Scalar and per-component vector math, computed with System.MathF/Math; angles in radians.</summary>
    public static class math
    {
        public static float abs(float x) => MathF.Abs(x);
        public static int abs(int x) => Math.Abs(x);
        public static float2 abs(float2 v) => new float2(MathF.Abs(v.x), MathF.Abs(v.y));
        public static float3 abs(float3 v) => new float3(MathF.Abs(v.x), MathF.Abs(v.y), MathF.Abs(v.z));

        public static float acos(float x) => MathF.Acos(x);
        public static float sqrt(float x) => MathF.Sqrt(x);
        public static float floor(float x) => MathF.Floor(x);
        public static float degrees(float radians) => radians * (180f / MathF.PI);

        public static bool all(bool2 b) => b.x && b.y;

        public static float clamp(float x, float a, float b) => MathF.Max(a, MathF.Min(b, x));
        public static int clamp(int x, int a, int b) => Math.Max(a, Math.Min(b, x));

        public static float min(float a, float b) => MathF.Min(a, b);
        public static int min(int a, int b) => Math.Min(a, b);
        public static float2 min(float2 a, float2 b) => new float2(MathF.Min(a.x, b.x), MathF.Min(a.y, b.y));
        public static float max(float a, float b) => MathF.Max(a, b);

        public static float lerp(float a, float b, float t) => a + t * (b - a);
        public static float2 lerp(float2 a, float2 b, float t) => new float2(lerp(a.x, b.x, t), lerp(a.y, b.y, t));

        public static float dot(float2 a, float2 b) => a.x * b.x + a.y * b.y;
        public static float distance(float2 a, float2 b) { float2 d = a - b; return MathF.Sqrt(dot(d, d)); }
        public static float distance(float3 a, float3 b)
        {
            float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
            return MathF.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>Unit vector; a zero vector gives NaN components.</summary>
        public static float2 normalize(float2 v) => v * (1f / MathF.Sqrt(dot(v, v)));
        /// <summary>Unit vector, or <paramref name="defaultvalue"/> for a vector too short to normalize.</summary>
        public static float2 normalizesafe(float2 v, float2 defaultvalue = default) { float len = dot(v, v); return len > 1.175494351e-38f ? v * (1f / MathF.Sqrt(len)) : defaultvalue; }
        public static float2 pow(float2 a, float2 b) => new float2(MathF.Pow(a.x, b.x), MathF.Pow(a.y, b.y));

        /// <summary>Rounds to the nearest integer; halves go to the even neighbour.</summary>
        public static float round(float x) => MathF.Round(x);
        public static double round(double x) => Math.Round(x);
        public static float2 round(float2 v) => new float2(MathF.Round(v.x), MathF.Round(v.y));

        /// <summary>Hamilton product: the result applies b first, then a.</summary>
        public static quaternion mul(quaternion a, quaternion b) => new quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        /// <summary>Rotates v by q: v + 2w(u x v) + 2u x (u x v), u the vector part.</summary>
        public static float3 mul(quaternion q, float3 v)
        {
            float tx = 2f * (q.y * v.z - q.z * v.y), ty = 2f * (q.z * v.x - q.x * v.z), tz = 2f * (q.x * v.y - q.y * v.x);
            return new float3(
                v.x + q.w * tx + (q.y * tz - q.z * ty),
                v.y + q.w * ty + (q.z * tx - q.x * tz),
                v.z + q.w * tz + (q.x * ty - q.y * tx));
        }
    }
}
