// Stand-in for Unity.Entities.EntityManager (early entity system): entity storage. Data and shared data are kept boxed
// per entity; component objects are the live components of the GameObject a GameObjectEntity links to the entity.
using System;
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine;

namespace Unity.Entities
{
    /// <summary>Creates and destroys entities and reads, adds, sets and removes their components.</summary>
    public class EntityManager : ScriptBehaviourManager
    {
        internal sealed class Record
        {
            public Entity entity;
            public readonly Dictionary<Type, object> data = new Dictionary<Type, object>();
            public GameObject gameObject;
        }

        readonly Dictionary<int, Record> m_Records = new Dictionary<int, Record>();
        readonly List<Record> m_Order = new List<Record>();
        int m_NextIndex;
        internal bool m_Disposed;

        internal EntityManager() { }

        public Entity CreateEntity()
        {
            Record r = new Record { entity = new Entity { Index = m_NextIndex++, Version = 1 } };
            m_Records.Add(r.entity.Index, r);
            m_Order.Add(r);
            return r.entity;
        }

        // Destroys the entity (an error if it does not exist).
        public void DestroyEntity(Entity entity)
        {
            Record r = Require(entity);
            m_Records.Remove(entity.Index);
            m_Order.Remove(r);
        }

        public bool Exists(Entity entity) { return Find(entity) != null; }

        public bool HasComponent<T>(Entity entity) { return HasComponent(entity, typeof(T)); }

        public bool HasComponent(Entity entity, ComponentType type)
        {
            Record r = Find(entity);
            return r != null && Has(r, type.m_Type);
        }

        public T GetComponentData<T>(Entity entity) where T : struct, IComponentData
        {
            return (T)GetBoxed(entity, typeof(T));
        }

        public void SetComponentData<T>(Entity entity, T componentData) where T : struct, IComponentData
        {
            SetBoxed(entity, typeof(T), componentData);
        }

        public void AddComponentData<T>(Entity entity, T componentData) where T : struct, IComponentData
        {
            AddBoxed(entity, typeof(T), componentData);
        }

        public T GetSharedComponentData<T>(Entity entity) where T : struct, ISharedComponentData
        {
            return (T)GetBoxed(entity, typeof(T));
        }

        public void SetSharedComponentData<T>(Entity entity, T componentData) where T : struct, ISharedComponentData
        {
            SetBoxed(entity, typeof(T), componentData);
        }

        public void AddSharedComponentData<T>(Entity entity, T componentData) where T : struct, ISharedComponentData
        {
            AddBoxed(entity, typeof(T), componentData);
        }

        // Removes data or shared data T; nothing happens if the entity does not have it.
        public void RemoveComponent<T>(Entity entity) { RemoveBoxed(entity, typeof(T)); }

        // Component T of the entity's GameObject, or null if it has none.
        public T GetComponentObject<T>(Entity entity) where T : Component
        {
            GameObject go = Require(entity).gameObject;
            return go != null ? go.GetComponent<T>() : null;
        }

        // Every live entity, in creation order.
        public NativeArray<Entity> GetAllEntities(Allocator allocator = Allocator.Temp)
        {
            Entity[] all = new Entity[m_Order.Count];
            for (int i = 0; i < all.Length; i++) all[i] = m_Order[i].entity;
            return new NativeArray<Entity>(all, allocator);
        }

        // Appends the default value of T, then each distinct value of T that entities hold, in entity order.
        public void GetAllUniqueSharedComponentDatas<T>(List<T> sharedComponentValues) where T : struct, ISharedComponentData
        {
            List<object> seen = new List<object> { default(T) };
            sharedComponentValues.Add(default(T));
            foreach (Record r in m_Order)
                if (r.data.TryGetValue(typeof(T), out object v) && !seen.Exists(s => Equals(s, v)))
                {
                    seen.Add(v);
                    sharedComponentValues.Add((T)v);
                }
        }

        // ---- storage used by the other stand-ins ----

        internal Record Find(Entity entity)
        {
            return m_Records.TryGetValue(entity.Index, out Record r) && r.entity.Version == entity.Version ? r : null;
        }

        Record Require(Entity entity)
        {
            Record r = Find(entity);
            if (r == null) throw new ArgumentException("The entity " + entity + " does not exist.");
            return r;
        }

        static bool Has(Record r, Type type)
        {
            if (typeof(Component).IsAssignableFrom(type))
                return r.gameObject != null && r.gameObject.GetComponentOf(type) != null;
            return r.data.ContainsKey(type);
        }

        // The entity's record, which must hold data of the type.
        Record RequireData(Entity entity, Type type)
        {
            Record r = Require(entity);
            if (!r.data.ContainsKey(type))
                throw new ArgumentException("A component with type " + type.Name + " has not been added to the entity " + entity + ".");
            return r;
        }

        internal object GetBoxed(Entity entity, Type type) { return RequireData(entity, type).data[type]; }

        internal void SetBoxed(Entity entity, Type type, object value) { RequireData(entity, type).data[type] = value; }

        internal void AddBoxed(Entity entity, Type type, object value)
        {
            Record r = Require(entity);
            if (r.data.ContainsKey(type))
                throw new ArgumentException("The component with type " + type.Name + " has already been added to the entity " + entity + ".");
            r.data.Add(type, value);
        }

        internal void RemoveBoxed(Entity entity, Type type)
        {
            Require(entity).data.Remove(type);
        }

        // Adds or replaces a value (wrappers and GameObjectEntity).
        internal void AddOrSetBoxed(Entity entity, Type type, object value)
        {
            Record r = Find(entity);
            if (r != null) r.data[type] = value;
        }

        // The entities having every type of all and none of none, whose shared filterType value equals filterValue.
        internal Entity[] Query(Type[] all, Type[] none, Type filterType, object filterValue)
        {
            List<Entity> list = new List<Entity>();
            foreach (Record r in m_Order)
            {
                if (!Matches(r, all, none)) continue;
                if (filterType != null && !(r.data.TryGetValue(filterType, out object v) && Equals(v, filterValue))) continue;
                list.Add(r.entity);
            }
            return list.ToArray();
        }

        static bool Matches(Record r, Type[] all, Type[] none)
        {
            foreach (Type t in all) if (!Has(r, t)) return false;
            foreach (Type t in none) if (Has(r, t)) return false;
            return true;
        }

        internal void LinkGameObject(Entity entity, GameObject go)
        {
            Record r = Find(entity);
            if (r != null) r.gameObject = go;
        }

        // Copies transform.position into Position for every entity linked to a GameObject.
        internal void SyncPositions()
        {
            foreach (Record r in m_Order)
                if (r.gameObject != null && r.data.ContainsKey(typeof(Transforms.Position)))
                    r.data[typeof(Transforms.Position)] = new Transforms.Position { Value = r.gameObject.transform.position };
        }

        internal void Clear()
        {
            m_Records.Clear();
            m_Order.Clear();
            m_Disposed = true;
        }
    }
}
