using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// Seconds the current target has been out of sight.
    /// </summary>
    public struct DurationUnseenData : IComponentData
    {
        public float Value;
    }
}
