using Unity.Entities;
using Unity.Mathematics;

namespace ElroMex
{
    /// <summary>
    /// Where a target was last seen or heard, and which way it was heading.
    /// </summary>
    public struct LastKnownTargetLocationData : IComponentData
    {
        public float2 Position;
        public float2 Direction;
        public LocationData Location;
    }
}
