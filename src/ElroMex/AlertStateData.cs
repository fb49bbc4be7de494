using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// Time left to stay alert after seeing or hearing a foe.
    /// </summary>
    public struct AlertStateData : IComponentData
    {
        public float Duration;
    }
}
