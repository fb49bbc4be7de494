// Stands in for Unity.Mathematics.int2 (package Unity.Mathematics).
using System;

namespace Unity.Mathematics
{
    /// <summary>Two-component int vector; equatable so it can key a map. float2 casts truncate toward zero.</summary>
    public struct int2 : IEquatable<int2>
    {
        public int x;
        public int y;

        public int2(int x, int y) { this.x = x; this.y = y; }

        public static explicit operator int2(float2 v) => new int2((int)v.x, (int)v.y);

        public bool Equals(int2 o) => x == o.x && y == o.y;
        public override bool Equals(object o) => o is int2 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y);
    }
}
