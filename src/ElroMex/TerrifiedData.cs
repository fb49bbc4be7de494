using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// Time left to stay terrified.
    /// </summary>
    public struct TerrifiedData : IComponentData
    {
        public float Duration;
    }
}
