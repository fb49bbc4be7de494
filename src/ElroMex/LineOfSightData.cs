using System;
using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// Vision cone: angle is the full cone in degrees, distance its length.
    /// </summary>
    [Serializable]
    public struct LineOfSightData : IComponentData
    {
        public float angle;
        public float distance;
    }
}
