// Stand-in for UnityEngine.Matrix4x4 (engine math type): 16 floats, column-major, so arrays of it can be filled by memory copy.
namespace UnityEngine
{
    /// <summary>4x4 float matrix; src/ only allocates arrays of it and copies into them, so sizeof must be 64.</summary>
    public struct Matrix4x4
    {
        internal float m00, m10, m20, m30;
        internal float m01, m11, m21, m31;
        internal float m02, m12, m22, m32;
        internal float m03, m13, m23, m33;
    }
}
