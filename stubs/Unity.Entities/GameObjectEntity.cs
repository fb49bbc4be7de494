// Stand-in for Unity.Entities.GameObjectEntity (early entity system): gives its GameObject an entity holding the
// wrappers' data, a Position kept equal to transform.position, and the GameObject's components as component objects.
using System;
using Unity.Transforms;
using UnityEngine;

namespace Unity.Entities
{
    /// <summary>
    /// The entity is made on first use of Entity/EntityManager (so Awake of other components may read it) or at
    /// OnEnable, and destroyed at OnDisable/OnDestroy; enabling again makes a new one.
    /// </summary>
    public class GameObjectEntity : MonoBehaviour
    {
        [NonSerialized] Entity m_Entity;
        [NonSerialized] EntityManager m_Manager;

        public Entity Entity { get { Ensure(); return m_Entity; } }

        public EntityManager EntityManager { get { Ensure(); return m_Manager ?? World.Active.EntityManager; } }

        void OnEnable() { Ensure(); }

        void OnDisable() { Release(); }

        void OnDestroy() { Release(); }

        // The entity if it is made and still exists.
        internal bool TryGetLive(out EntityManager manager, out Entity entity)
        {
            manager = m_Manager;
            entity = m_Entity;
            return manager != null && !manager.m_Disposed && manager.Exists(entity);
        }

        void Ensure()
        {
            if (m_Manager != null && !m_Manager.m_Disposed) return;
            m_Manager = null;
            m_Entity = Entity.Null;
            if (m_Destroyed || gameObject == null || !isActiveAndEnabled) return;
            EntityManager manager = World.Active.EntityManager;
            Entity entity = manager.CreateEntity();
            manager.LinkGameObject(entity, gameObject);
            manager.AddOrSetBoxed(entity, typeof(Position), new Position { Value = transform.position });
            foreach (Component c in gameObject.m_Components)
                if (c is ComponentDataWrapperBase w && !w.m_Destroyed && w.enabled) manager.AddOrSetBoxed(entity, w.DataType, w.BoxedValue);
            m_Manager = manager;
            m_Entity = entity;
        }

        void Release()
        {
            if (TryGetLive(out EntityManager manager, out Entity entity)) manager.DestroyEntity(entity);
            m_Manager = null;
            m_Entity = Entity.Null;
        }
    }
}
