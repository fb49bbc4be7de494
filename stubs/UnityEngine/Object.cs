// Stand-in for UnityEngine.Object (engine): object lifetime, destroyed objects equal null, Destroy, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base of every engine object. A destroyed object compares equal to null.</summary>
    public class Object
    {
        internal bool m_Destroyed;
        string m_Name;

        public string name
        {
            get { Component c = this as Component; return c != null && c.m_GameObject != null && !(this is GameObject) ? c.m_GameObject.name : m_Name ?? ""; }
            set { Component c = this as Component; if (c != null && c.m_GameObject != null) c.m_GameObject.name = value; else m_Name = value; }
        }
        public HideFlags hideFlags { get; set; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object obj ? this == obj : o == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj) { if (!IsNull(obj)) EngineLoop.s_ToDestroy.Add(obj); }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
        }

        /// <summary>Every live component of type T on an active GameObject.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components are collected, so FindObjectsOfType<GameObject>() returns an empty
            // array in this stub, while Unity returns the active GameObjects.
            List<T> list = new List<T>();
            foreach (GameObject go in GameObject.s_All)
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_Components)
                        if (c is T t) list.Add(t);
            return list.ToArray();
        }

        /// <summary>
        /// The clone gets the original's local position and rotation and no parent, so a clone of a
        /// child object lands where its local values put it; Unity places the clone at the
        /// original's world position and rotation.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null, false); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = Clone(original, null, go => { go.transform.position = position; go.transform.rotation = rotation; });
            return clone;
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // With instantiateInWorldSpace, only the world position is carried over here; Unity
            // also keeps the original's world rotation and scale.
            return Clone(original, parent, go => { if (instantiateInWorldSpace) go.transform.position = src.transform.position; });
        }

        static T Clone<T>(T original, Transform parent, Action<GameObject> place) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                Object copy = (Object)Activator.CreateInstance(so.GetType(), true);
                CopySerialized(so, copy, new Dictionary<object, object>());
                copy.name = so.name + "(Clone)";
                ((ScriptableObject)copy).SendAwake();
                return (T)copy;
            }
            GameObject srcGo = original as GameObject ?? ((Component)(object)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>();
            EngineLoop.s_Defer++;
            GameObject cloneGo;
            try
            {
                cloneGo = CloneHierarchy(srcGo, parent != null ? parent : null, map);
                foreach (KeyValuePair<object, object> p in new List<KeyValuePair<object, object>>(map))
                    if (p.Key is Component src) CopySerialized(src, (Component)p.Value, map);
                cloneGo.name = srcGo.name + "(Clone)";
                place(cloneGo);
            }
            finally { EngineLoop.s_Defer--; }
            EngineLoop.FlushAwake();
            return original is GameObject ? (T)(object)cloneGo : (T)map[original];
        }

        static GameObject CloneHierarchy(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name, parent, src.m_IsAsset && parent != null && parent.gameObject.m_IsAsset);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            if (src.transform is RectTransform) map[src.transform] = RectTransform.Install(go);
            for (int i = 1; i < src.m_Components.Count; i++)
            {
                Component c = src.m_Components[i];
                map[c] = go.AddComponentNoRequire(c.GetType());
            }
            foreach (Transform child in src.transform.m_Children)
                CloneHierarchy(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>Copies the fields the engine serializes: public or [SerializeField], not [NonSerialized].</summary>
        internal static void CopySerialized(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null && t.Assembly != typeof(Object).Assembly) continue;
                    object v = CopyValue(f.GetValue(src), map);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        static readonly object Skip = new object();

        /// <summary>
        /// Gives a new script's null serialized fields what the engine's serializer gives them: an empty
        /// array or list, a new instance of a serializable class (its own fields likewise).
        /// </summary>
        internal static void InitSerialized(object o, int depth = 0)
        {
            for (Type t = o.GetType(); depth < 8 && t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || f.GetValue(o) != null || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                    Type ft = f.FieldType;
                    if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
                    else if (ft.IsClass && ft.IsSerializable && !ft.IsAbstract && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        object v = Activator.CreateInstance(ft);
                        InitSerialized(v, depth + 1);
                        f.SetValue(o, v);
                    }
                }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Delegate) return Skip;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || v is string || t.IsEnum) return v;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object e = CopyValue(a.GetValue(i), map); if (e != Skip) copy.SetValue(e, i); }
                return copy;
            }
            if (v is IList list && t.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object e in list) { object ce = CopyValue(e, map); copy.Add(ce == Skip ? null : ce); }
                return copy;
            }
            if (t.IsSerializable || t.IsValueType)
            {
                if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
                object copy = t.IsValueType ? v : Activator.CreateInstance(t, true);
                for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
                    foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object fv = f.IsNotSerialized ? Skip : CopyValue(f.GetValue(v), map);
                        if (fv != Skip) f.SetValue(copy, fv);
                    }
                return copy;
            }
            return Skip;
        }
    }
}
