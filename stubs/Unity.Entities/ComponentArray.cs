// Stand-in for Unity.Entities.ComponentArray<T> (early entity system): the GameObject components (component objects) of a group's entities.
using System;
using UnityEngine;

namespace Unity.Entities
{
    /// <summary>Component T of the GameObject behind each entity of the group.</summary>
    public struct ComponentArray<T> where T : Component
    {
        readonly EntityManager m_Manager;
        readonly Entity[] m_Entities;

        internal ComponentArray(EntityManager manager, Entity[] entities) { m_Manager = manager; m_Entities = entities; }

        internal int Length { get { return m_Entities != null ? m_Entities.Length : 0; } }

        public T this[int index]
        {
            get
            {
                if ((uint)index >= (uint)Length) throw new IndexOutOfRangeException("Index " + index + " is out of range of '" + Length + "' Length.");
                return m_Manager.GetComponentObject<T>(m_Entities[index]);
            }
        }
    }
}
