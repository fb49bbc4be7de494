// Stands in for Unity.Mathematics.float2x2 (package Unity.Mathematics).
namespace Unity.Mathematics
{
    /// <summary>2x2 float matrix stored as columns c0, c1.</summary>
    public struct float2x2
    {
        public float2 c0;
        public float2 c1;

        public float2x2(float2 c0, float2 c1) { this.c0 = c0; this.c1 = c1; }
    }
}
