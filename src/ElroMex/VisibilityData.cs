using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// Current visibility of a character.
    /// </summary>
    public struct VisibilityData : IComponentData
    {
        public VISIBILITY Value;
    }
}
