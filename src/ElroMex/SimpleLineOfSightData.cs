using System;
using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// Raycast sight range; a target's visibility scales it (NORMAL sees the full distance).
    /// </summary>
    [Serializable]
    public struct SimpleLineOfSightData : IComponentData
    {
        public float distance;
    }
}
