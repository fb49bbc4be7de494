using Unity.Entities;
using Unity.Mathematics;

namespace ElroMex
{
    /// <summary>
    /// Centre of the patrol route, taken from where the enemy stood when it started patrolling.
    /// </summary>
    public struct PatrolOriginData : IComponentData
    {
        public float2 Value;
    }
}
