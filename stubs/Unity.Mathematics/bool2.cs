// Stands in for Unity.Mathematics.bool2 (package Unity.Mathematics).
namespace Unity.Mathematics
{
    /// <summary>Per-component result of a float2 comparison; see math.all.</summary>
    public struct bool2
    {
        public bool x;
        public bool y;
    }
}
