// Stand-in for Unity.Entities.ComponentArray<T> (early entity system): the GameObject components (component objects) of a group's entities.
using UnityEngine;

namespace Unity.Entities
{
    /// <summary>Component T of the GameObject behind each entity of the group.</summary>
    public struct ComponentArray<T> where T : Component
    {
        readonly EntityManager m_Manager;
        readonly EntityArray m_Entities;

        internal ComponentArray(EntityManager manager, Entity[] entities) { m_Manager = manager; m_Entities = new EntityArray(manager, entities); }

        public T this[int index] { get { return m_Manager.GetComponentObject<T>(m_Entities[index]); } }
    }
}
