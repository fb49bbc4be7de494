using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// Tag of an enemy that has seen a dead team mate.
    /// </summary>
    public struct WitnessedDeadData : IComponentData
    {
    }
}
