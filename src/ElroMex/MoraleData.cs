using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// Courage of a character, up to 100.
    /// </summary>
    public struct MoraleData : IComponentData
    {
        public float Value;
    }
}
