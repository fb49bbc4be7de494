// Stand-in for Unity.Entities.ComponentDataArray<T> (early entity system): per-entity data of a group; writes go to the EntityManager.
using System;
using Unity.Collections;

namespace Unity.Entities
{
    /// <summary>Reads and writes component T of the group's entities in the entity storage.</summary>
    public struct ComponentDataArray<T> where T : struct, IComponentData
    {
        readonly EntityManager m_Manager;
        readonly EntityArray m_Entities;

        internal ComponentDataArray(EntityManager manager, Entity[] entities) { m_Manager = manager; m_Entities = new EntityArray(manager, entities); }

        public int Length { get { return m_Entities.Length; } }

        public T this[int index]
        {
            get { return m_Manager.GetComponentData<T>(m_Entities[index]); }
            set { m_Manager.SetComponentData(m_Entities[index], value); }
        }

        // Copies dst.Length elements, starting at startIndex, into dst from its index 0.
        public void CopyTo(NativeSlice<T> dst, int startIndex = 0)
        {
            if (startIndex < 0 || startIndex + dst.Length > Length) throw new ArgumentOutOfRangeException(nameof(startIndex));
            for (int i = 0; i < dst.Length; i++) dst[i] = this[startIndex + i];
        }
    }
}
