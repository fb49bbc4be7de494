// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (engine): the parts attached to a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A part of a GameObject.</summary>
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        [NonSerialized] internal bool m_Awoken;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public T GetComponentInChildren<T>()
        {
            if (!m_GameObject.activeInHierarchy && !m_GameObject.m_IsAsset) return default(T);
            object c = m_GameObject.GetComponentOf(typeof(T));
            if (c != null) return (T)c;
            foreach (Transform child in transform.m_Children)
            {
                T found = child.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T GetComponentInParent<T>()
        {
            // The walk up to the root checks only whether a component is destroyed, so it finds
            // components on inactive objects too. Unity's GetComponentInParent without
            // includeInactive skips inactive GameObjects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                object c = t.m_GameObject.GetComponentOf(typeof(T));
                if (c != null) return (T)c;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            Collect(transform, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, List<T> list)
        {
            if (!t.m_GameObject.activeInHierarchy && !t.m_GameObject.m_IsAsset) return;
            foreach (Component c in t.m_GameObject.m_Components)
                if (c is T x && !c.m_Destroyed) list.Add(x);
            foreach (Transform child in t.m_Children) Collect(child, list);
        }

        /// <summary>Engine hook: runs when the component is created live (after the fields are set).</summary>
        internal virtual void EngineAwake() { }
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        [NonSerialized] internal bool m_EnabledCalled;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_Awoken && gameObject.activeInHierarchy) EngineLoop.SetEnabledState(this, value);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }

        /// <summary>Engine hook: the behaviour became enabled (and active) or stopped being so.</summary>
        internal virtual void EngineSetEnabled(bool on) { }
    }
}
