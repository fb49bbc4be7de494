// Stand-in for the [Inject] group filling of Unity.Entities (early entity system): reads a group struct's fields
// (ComponentDataArray, ComponentArray, SharedComponentDataArray, EntityArray, SubtractiveComponent, readonly Length)
// and writes a freshly filled struct into the system's field.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Unity.Entities
{
    /// <summary>One [Inject] group field of a system.</summary>
    internal sealed class InjectedGroup
    {
        readonly FieldInfo m_Field;
        readonly ComponentGroup m_Group;
        readonly FieldInfo m_Length;
        readonly List<KeyValuePair<FieldInfo, ConstructorInfo>> m_Arrays = new List<KeyValuePair<FieldInfo, ConstructorInfo>>();

        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        InjectedGroup(FieldInfo field, EntityManager manager)
        {
            m_Field = field;
            List<ComponentType> types = new List<ComponentType>();
            foreach (FieldInfo f in field.FieldType.GetFields(Fields))
            {
                Type t = f.FieldType;
                if (f.Name == "Length" && t == typeof(int)) { m_Length = f; continue; }
                Type def = t.IsGenericType ? t.GetGenericTypeDefinition() : null;
                if (def == typeof(SubtractiveComponent<>)) types.Add(new ComponentType(t.GetGenericArguments()[0], ComponentType.Access.Subtractive));
                else if (def == typeof(ComponentDataArray<>) || def == typeof(ComponentArray<>) || def == typeof(SharedComponentDataArray<>))
                {
                    types.Add(new ComponentType(t.GetGenericArguments()[0], ComponentType.Access.ReadWrite));
                    m_Arrays.Add(new KeyValuePair<FieldInfo, ConstructorInfo>(f, Ctor(t)));
                }
                else if (t == typeof(EntityArray)) m_Arrays.Add(new KeyValuePair<FieldInfo, ConstructorInfo>(f, Ctor(t)));
                else Debug.LogWarning("[Inject] " + field.DeclaringType.Name + "." + field.Name + ": field " + f.Name + " is not filled.");
            }
            m_Group = new ComponentGroup(manager, types.ToArray());
        }

        static ConstructorInfo Ctor(Type container)
        {
            return container.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(EntityManager), typeof(Entity[]) }, null);
        }

        // The injection for an [Inject] field whose type is a group struct, else null.
        internal static InjectedGroup TryCreate(FieldInfo field, EntityManager manager)
        {
            return field.FieldType.IsValueType ? new InjectedGroup(field, manager) : null;
        }

        // Fills the group struct of the system from the current entities; returns its Length.
        internal int Fill(ComponentSystemBase system)
        {
            Entity[] entities = m_Group.Entities();
            object boxed = Activator.CreateInstance(m_Field.FieldType);
            if (m_Length != null) m_Length.SetValue(boxed, entities.Length);
            foreach (KeyValuePair<FieldInfo, ConstructorInfo> a in m_Arrays)
                a.Key.SetValue(boxed, a.Value.Invoke(new object[] { system.EntityManager, entities }));
            m_Field.SetValue(system, boxed);
            return entities.Length;
        }
    }
}
