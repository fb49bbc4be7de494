using Unity.Entities;
using Unity.Mathematics;

namespace ElroMex
{
    /// <summary>
    /// A platform crossing in progress, from the origin tile to the destination tile.
    /// </summary>
    public struct EntryData : IComponentData
    {
        public int originIdx;
        public int destIdx;
        public float2 originPosition;
        public float2 destPosition;
        public NavigationDataGenerator.Entry.Method method;
    }
}
