using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// Distance within which a character can use the object.
    /// </summary>
    public struct InteractableData : IComponentData
    {
        public float Range;
    }
}
