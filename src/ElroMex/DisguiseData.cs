using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// The team a disguised character passes for; Suspicion of 1 or more exposes it.
    /// </summary>
    public struct DisguiseData : IComponentData
    {
        public TEAM Team;
        public float Suspicion;
    }
}
