// Stand-in for UnityEngine.Vector4 (engine math type): 4D vector with public x, y, z, w fields (shader parameters).
using System.Globalization;

namespace UnityEngine
{
    /// <summary>4D vector; only built and handed to materials.</summary>
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y) { this.x = x; this.y = y; z = 0f; w = 0f; }
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w); }
    }
}
