// Stand-in for Unity.Entities.SharedComponentDataArray<T> (early entity system): the shared values of a group's entities.
namespace Unity.Entities
{
    /// <summary>Shared component T of each entity of the group (read only).</summary>
    public struct SharedComponentDataArray<T> where T : struct, ISharedComponentData
    {
        readonly EntityManager m_Manager;
        readonly EntityArray m_Entities;

        internal SharedComponentDataArray(EntityManager manager, Entity[] entities) { m_Manager = manager; m_Entities = new EntityArray(manager, entities); }

        public T this[int index] { get { return m_Manager.GetSharedComponentData<T>(m_Entities[index]); } }
    }
}
