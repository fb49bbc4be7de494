using Unity.Entities;
using Unity.Mathematics;

namespace ElroMex
{
    /// <summary>
    /// A place an enemy walks to, and what happens on the way or on arrival (see OBJECTIVETYPE).
    /// </summary>
    public struct ObjectiveData : IComponentData
    {
        public OBJECTIVETYPE Type;
        /// <summary>
        /// Arrival radius around Position.
        /// </summary>
        public float Distance;
        public float2 Position;
        public LocationData Location;
        /// <summary>
        /// Entity the objective is about, e.g. the alarm bell to ring.
        /// </summary>
        public Entity Entity;
        public float Duration;
        /// <summary>
        /// Extra value: the overhead effect id to spawn, or the morale that ends the objective.
        /// </summary>
        public int IntValue;
    }
}
