// Stand-in for UnityEngine.GameObject (engine): components, hierarchy activation, lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A scene object holding a Transform and components.</summary>
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroy;
        /// <summary>An asset (prefab) object: never awoken or updated, only cloned.</summary>
        internal bool m_IsAsset;

        /// <summary>
        /// Any int is accepted as a layer here, unlike Unity, which reports an error for a layer
        /// outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public Transform transform { get { return (Transform)m_Components[0]; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return !m_IsAsset && m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public GameObject(string name, params Type[] components) : this(name, null, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, Transform parent, bool asset)
        {
            this.name = name;
            m_IsAsset = asset;
            Transform t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            if (!asset) s_All.Add(this);
            if (parent != null) t.SetParent(parent, false);
        }

        /// <summary>Host entry: a prefab asset that scripts clone with Instantiate; children are assets too.</summary>
        public static GameObject CreatePrefab(string name, Transform parent = null)
        {
            return new GameObject(name, parent, true);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type != null && GetComponentOf(r.m_Type) == null)
                    AddComponent(r.m_Type.IsAbstract ? DefaultFor(r.m_Type) : r.m_Type);
            Component c = AddComponentNoRequire(type);
            EngineLoop.FlushAwake();
            return c;
        }

        static Type DefaultFor(Type abstractType)
        {
            foreach (Type t in abstractType.Assembly.GetTypes())
                if (!t.IsAbstract && abstractType.IsAssignableFrom(t)) return t;
            return abstractType;
        }

        internal Component AddComponentNoRequire(Type type)
        {
            if (type == typeof(RectTransform)) return RectTransform.Install(this);
            Component c = (Component)Activator.CreateInstance(type, true);
            InitSerialized(c);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (!m_IsAsset) EngineLoop.s_PendingAwake.Add(c);
            return c;
        }

        internal Component GetComponentOf(Type t)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && t.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponentOf(typeof(T)); }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components) if (c is T t && !c.m_Destroyed) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }

        public void SetActive(bool value)
        {
            if (value == m_ActiveSelf) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy) EngineLoop.ActivationChanged(this, value);
        }
    }
}
