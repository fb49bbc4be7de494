// Stands in for Unity.Mathematics.int3 (package Unity.Mathematics).
using System;

namespace Unity.Mathematics
{
    /// <summary>Three-component int vector; equatable so it can key a map.</summary>
    public struct int3 : IEquatable<int3>
    {
        public int x;
        public int y;
        public int z;

        public int3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }

        public bool Equals(int3 o) => x == o.x && y == o.y && z == o.z;
        public override bool Equals(object o) => o is int3 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
    }
}
