// Stands in for Unity.Mathematics.quaternion (package Unity.Mathematics).
using System;

namespace Unity.Mathematics
{
    /// <summary>Unit rotation quaternion (x, y, z vector part, w scalar part); combined and applied through math.mul.</summary>
    public struct quaternion
    {
        internal float x, y, z, w;

        internal quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static readonly quaternion identity = new quaternion(0f, 0f, 0f, 1f);

        /// <summary>Rotation by angle radians about the z axis (counter-clockwise seen from +z).</summary>
        public static quaternion RotateZ(float angle) => new quaternion(0f, 0f, MathF.Sin(angle * 0.5f), MathF.Cos(angle * 0.5f));
    }
}
