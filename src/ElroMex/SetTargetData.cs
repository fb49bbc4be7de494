using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// One-shot request entity: gives target the TargetData in Value.
    /// </summary>
    public struct SetTargetData : IComponentData
    {
        public Entity target;
        public TargetData Value;
    }
}
