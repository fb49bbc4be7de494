using System;
using Unity.Entities;
using Unity.Mathematics;

namespace ElroMex
{
    /// <summary>
    /// One-shot event entity: changes the morale of characters within Range of Position.
    /// </summary>
    public struct MoraleEventData : IComponentData
    {
        /// <summary>
        /// Who is affected; values combine as flags.
        /// </summary>
        [Flags]
        public enum CONDITION
        {
            NONE = 0,
            NEED_LOS = 1 << 0,
            SHARE_TEAM = 1 << 1,
            OPPOSING_TEAM = 1 << 2,
            AFFECT_SELF = 1 << 3,
            TRIGGER_TEST = 1 << 4,
            INCITE_PANIC = 1 << 5
        }

        public TEAM Team;
        public float Delta;
        public float Range;
        public Entity Owner;
        public CONDITION Condition;
        public float2 Position;
    }
}
