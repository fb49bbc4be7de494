using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// Time left to stand still and think; the stick is held at zero meanwhile.
    /// </summary>
    public struct ThinkingData : IComponentData
    {
        public float Duration;
    }
}
