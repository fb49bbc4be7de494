using System;
using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// A minion's master and how far it may stray from it.
    /// </summary>
    [Serializable]
    public struct MinionData : IComponentData
    {
        public Entity Master;
        public float MaxRange;
    }
}
