/*
 * Declares an entity component holding one float, plus a wrapper for adding it from a GameObject.
 */
using Unity.Entities;

namespace ElroMex
{
    [System.Serializable]
    public struct BerserkData : IComponentData
    {
        public float Gourge;
    }
}

public class BerserkComponent : ComponentDataWrapper<ElroMex.BerserkData> { }
