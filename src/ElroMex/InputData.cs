using System;
using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// Buttons an AI character presses this frame; cleared once delivered.
    /// </summary>
    [Serializable]
    public struct InputData : IComponentData
    {
        public INPUTFLAG Value;
    }
}
