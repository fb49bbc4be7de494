using System;
using Unity.Entities;
using Unity.Mathematics;

namespace ElroMex
{
    /// <summary>
    /// Virtual stick of an AI character; x is the walk direction and strength in [-1, 1].
    /// </summary>
    [Serializable]
    public struct JoystickData : IComponentData
    {
        public float2 Value;
    }
}
