using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// Tag of a minion too far from its master; it returns instead of fighting.
    /// </summary>
    public struct MinionOutOfRange : IComponentData
    {
    }
}
