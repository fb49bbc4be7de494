using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// One hop between platforms: walk to origin, then cross to dest by method.
    /// </summary>
    public struct TravelData : IComponentData
    {
        public LocationData origin;
        public LocationData dest;
        public NavigationDataGenerator.Entry.Method method;
    }
}
