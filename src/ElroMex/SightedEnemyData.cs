using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// Tag of an enemy that has already sighted a foe once.
    /// </summary>
    public struct SightedEnemyData : IComponentData
    {
    }
}
