// Stand-in for UnityEngine.Vector2Int (engine math type): integer 2D vector with x, y properties.
using System.Globalization;

namespace UnityEngine
{
    /// <summary>Integer 2D vector.</summary>
    public struct Vector2Int
    {
        public Vector2Int(int x, int y) { this.x = x; this.y = y; }

        public int x { get; set; }
        public int y { get; set; }

        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0}, {1})", x, y); }
    }
}
