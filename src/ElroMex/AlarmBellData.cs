using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// Tag of an alarm bell's entity.
    /// </summary>
    public struct AlarmBellData : IComponentData
    {
    }
}
