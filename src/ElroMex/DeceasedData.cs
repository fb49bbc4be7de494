using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// Tag of a dead character's entity; most AI groups exclude it.
    /// </summary>
    public struct DeceasedData : IComponentData
    {
    }
}
