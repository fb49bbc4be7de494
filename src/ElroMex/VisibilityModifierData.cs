using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// Raises the visibility of characters within these distances of the entity (a light, an observer).
    /// </summary>
    public struct VisibilityModifierData : IComponentData
    {
        public float NearVisibilityDistance;
        public float NormalVisibilityDistance;
        public float FarVisiblityDistance;
        public VISIBILITYMODIFIERCONDITIONS Conditions;
    }
}
