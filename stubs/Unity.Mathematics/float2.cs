// Stands in for Unity.Mathematics.float2 (package Unity.Mathematics).
using System.Globalization;
using UnityEngine;

namespace Unity.Mathematics
{
    /// <summary>Two-component float vector; comparisons are per component and give a bool2.</summary>
    public struct float2
    {
        public float x;
        public float y;

        public static readonly float2 zero = new float2(0f, 0f);

        public float2(float v) { x = v; y = v; }
        public float2(float x, float y) { this.x = x; this.y = y; }

        public static float2 operator +(float2 a, float2 b) => new float2(a.x + b.x, a.y + b.y);
        public static float2 operator -(float2 a, float2 b) => new float2(a.x - b.x, a.y - b.y);
        public static float2 operator *(float2 a, float b) => new float2(a.x * b, a.y * b);
        public static float2 operator /(float2 a, float b) => new float2(a.x / b, a.y / b);
        public static bool2 operator ==(float2 a, float b) => new bool2 { x = a.x == b, y = a.y == b };
        public static bool2 operator !=(float2 a, float b) => new bool2 { x = a.x != b, y = a.y != b };
        public static bool2 operator <=(float2 a, float2 b) => new bool2 { x = a.x <= b.x, y = a.y <= b.y };
        public static bool2 operator >=(float2 a, float2 b) => new bool2 { x = a.x >= b.x, y = a.y >= b.y };

        public static implicit operator Vector2(float2 v) => new Vector2(v.x, v.y);
        public static implicit operator float2(Vector2 v) => new float2(v.x, v.y);

        /// <summary>
        /// Uses float.Equals, so NaN equals NaN here; Unity.Mathematics compares with == and does
        /// not.
        /// </summary>
        public override bool Equals(object o) => o is float2 v && v.x.Equals(x) && v.y.Equals(y);
        public override int GetHashCode() => System.HashCode.Combine(x, y);
        /// <summary>
        /// Unity.Mathematics adds an f after each component; this stub does not.
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "float2({0}, {1})", x, y);
    }
}
