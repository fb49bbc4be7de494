using System;
using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// One-frame event entity: a sound that enemies of another team within Range can hear.
    /// </summary>
    public struct SoundNotificationData : IComponentData
    {
        /// <summary>
        /// Kind of sound; values combine as flags.
        /// </summary>
        [Flags]
        public enum FLAGS
        {
            NONE = 0,
            SUSPICIOUS = 1 << 0
        }

        public TargetData Target;
        public LastKnownTargetLocationData LastKnownLocation;
        public TEAM Team;
        public float Range;
        public FLAGS Flags;
    }
}
