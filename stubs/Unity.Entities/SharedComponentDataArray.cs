// Stand-in for Unity.Entities.SharedComponentDataArray<T> (early entity system): the shared values of a group's entities.
using System;

namespace Unity.Entities
{
    /// <summary>Shared component T of each entity of the group (read only).</summary>
    public struct SharedComponentDataArray<T> where T : struct, ISharedComponentData
    {
        readonly EntityManager m_Manager;
        readonly Entity[] m_Entities;

        internal SharedComponentDataArray(EntityManager manager, Entity[] entities) { m_Manager = manager; m_Entities = entities; }

        internal int Length { get { return m_Entities != null ? m_Entities.Length : 0; } }

        public T this[int index]
        {
            get
            {
                if ((uint)index >= (uint)Length) throw new IndexOutOfRangeException("Index " + index + " is out of range of '" + Length + "' Length.");
                return m_Manager.GetSharedComponentData<T>(m_Entities[index]);
            }
        }
    }
}
