// Stands in for Unity.Mathematics.float3 (package Unity.Mathematics).
using System.Globalization;
using UnityEngine;

namespace Unity.Mathematics
{
    /// <summary>Three-component float vector, convertible to and from Vector3.</summary>
    public struct float3
    {
        public float x;
        public float y;
        public float z;

        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public float2 xy { get { return new float2(x, y); } }

        public static float3 operator +(float3 a, float3 b) => new float3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static implicit operator Vector3(float3 v) => new Vector3(v.x, v.y, v.z);
        public static implicit operator float3(Vector3 v) => new float3(v.x, v.y, v.z);

        /// <summary>
        /// Unity.Mathematics adds an f after each component; this stub does not.
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "float3({0}, {1}, {2})", x, y, z);
    }
}
