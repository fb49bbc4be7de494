using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// Morale given each second to team mates within Range.
    /// </summary>
    public struct MoraleAura : IComponentData
    {
        public TEAM Team;
        public float Range;
        public float Delta;
    }
}
