/*
 * Shared ECS component that stores a fire group's type, index and length; entities with equal
 * values are stored together in the same chunks.
 */
using Unity.Entities;
using UnityEngine;

namespace ElroMex
{
    [System.Serializable]
    public struct FireGroup : ISharedComponentData
    {
        public FireGroupType type;

        [HideInInspector]
        public int group, length;

        public FireGroup(FireGroupType Type, int Group, int Length)
        {
            type = Type;
            group = Group;
            length = Length;
        }
    }
}
