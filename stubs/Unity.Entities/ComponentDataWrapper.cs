// Stand-in for the data wrappers of Unity.Entities (early entity system): MonoBehaviours whose serialized Value is
// given to the GameObjectEntity's entity (added when enabled, removed when disabled).
using System;
using UnityEngine;

namespace Unity.Entities
{
    /// <summary>Base of both wrappers, as GameObjectEntity sees them: the data type and the current value.</summary>
    [RequireComponent(typeof(GameObjectEntity))]
    public abstract class ComponentDataWrapperBase : MonoBehaviour
    {
        internal abstract Type DataType { get; }
        internal abstract object BoxedValue { get; }

        void OnEnable() { WrapperLink.Add(this, DataType, BoxedValue); }
        void OnDisable() { WrapperLink.Remove(this, DataType); }
    }

    /// <summary>Puts a T on the GameObject's entity; Value set later is written to the entity too.</summary>
    public abstract class DataWrapper<T> : ComponentDataWrapperBase where T : struct
    {
        [SerializeField] T m_SerializedData;

        public T Value
        {
            get { return m_SerializedData; }
            set { m_SerializedData = value; WrapperLink.Set(this, typeof(T), value); }
        }

        internal override Type DataType { get { return typeof(T); } }
        internal override object BoxedValue { get { return m_SerializedData; } }
    }

    /// <summary>Wraps per-entity data.</summary>
    public class ComponentDataWrapper<T> : DataWrapper<T> where T : struct, IComponentData { }

    /// <summary>Wraps shared data.</summary>
    public class SharedComponentDataWrapper<T> : DataWrapper<T> where T : struct, ISharedComponentData { }

    /// <summary>Writes a wrapper's value to the entity of its GameObject, if that entity exists.</summary>
    internal static class WrapperLink
    {
        static bool Live(Component wrapper, out EntityManager manager, out Entity entity)
        {
            manager = null;
            entity = Entity.Null;
            GameObjectEntity goe = wrapper.GetComponent<GameObjectEntity>();
            return goe != null && goe.TryGetLive(out manager, out entity);
        }

        internal static void Add(Component wrapper, Type type, object value)
        {
            if (Live(wrapper, out EntityManager m, out Entity e) && !m.HasComponent(e, type)) m.AddOrSetBoxed(e, type, value);
        }

        internal static void Set(Component wrapper, Type type, object value)
        {
            if (Live(wrapper, out EntityManager m, out Entity e) && m.HasComponent(e, type)) m.AddOrSetBoxed(e, type, value);
        }

        internal static void Remove(Component wrapper, Type type)
        {
            if (Live(wrapper, out EntityManager m, out Entity e)) m.RemoveBoxed(e, type);
        }
    }
}
