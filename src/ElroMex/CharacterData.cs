using System;
using Unity.Entities;

namespace ElroMex
{
    /// <summary>
    /// Health, stamina and identity copied from the character every frame.
    /// </summary>
    [Serializable]
    public struct CharacterData : IComponentData
    {
        public float health;
        public float stamina;
        public CharacterID id;
    }
}
