// Stand-in for Unity.Entities.EntityArray (early entity system): the entities of a group, in group order.
using System;

namespace Unity.Entities
{
    /// <summary>The entities a group matched when it was filled.</summary>
    public struct EntityArray
    {
        readonly Entity[] m_Entities;

        internal EntityArray(EntityManager manager, Entity[] entities) { m_Entities = entities; }

        internal int Length { get { return m_Entities != null ? m_Entities.Length : 0; } }

        public Entity this[int index]
        {
            get
            {
                if ((uint)index >= (uint)Length) throw new IndexOutOfRangeException("Index " + index + " is out of range of '" + Length + "' Length.");
                return m_Entities[index];
            }
        }
    }
}
