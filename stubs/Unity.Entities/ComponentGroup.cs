// Stand-in for Unity.Entities.ComponentGroup and ForEachComponentGroupFilter (early entity system): a query over the
// entities, optionally filtered by the value of one shared component; arrays are taken at the time of the call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Entities
{
    /// <summary>Entities having all required types and none of the subtractive ones.</summary>
    public class ComponentGroup
    {
        readonly EntityManager m_Manager;
        internal readonly Type[] m_All;
        internal readonly Type[] m_None;
        Type m_FilterType;
        object m_FilterValue;

        internal ComponentGroup(EntityManager manager, ComponentType[] types)
        {
            m_Manager = manager;
            List<Type> all = new List<Type>(), none = new List<Type>();
            foreach (ComponentType t in types)
            {
                if (t.m_Type == null) continue;
                List<Type> into = t.m_Access == ComponentType.Access.Subtractive ? none : all;
                if (!into.Contains(t.m_Type)) into.Add(t.m_Type);
            }
            m_All = all.ToArray();
            m_None = none.ToArray();
        }

        internal bool IsEmptyIgnoreFilter { get { return m_Manager.Query(m_All, m_None, null, null).Length == 0; } }

        internal Entity[] Entities() { return m_Manager.Query(m_All, m_None, m_FilterType, m_FilterValue); }

        // Keeps only entities whose shared component of this type equals the value.
        public void SetFilter<SharedComponent1>(SharedComponent1 sharedComponent1) where SharedComponent1 : struct, ISharedComponentData
        {
            m_FilterType = typeof(SharedComponent1);
            m_FilterValue = sharedComponent1;
        }

        public void ResetFilter()
        {
            m_FilterType = null;
            m_FilterValue = null;
        }

        public int CalculateLength() { return Entities().Length; }

        public EntityArray GetEntityArray() { return new EntityArray(m_Manager, Entities()); }

        public ComponentDataArray<T> GetComponentDataArray<T>() where T : struct, IComponentData
        {
            return new ComponentDataArray<T>(m_Manager, Entities());
        }

        public ComponentArray<T> GetComponentArray<T>() where T : Component
        {
            return new ComponentArray<T>(m_Manager, Entities());
        }

        public SharedComponentDataArray<T> GetSharedComponentDataArray<T>() where T : struct, ISharedComponentData
        {
            return new SharedComponentDataArray<T>(m_Manager, Entities());
        }

        // One filter per value of the list; GetComponentDataArray(filter, i) gives the entities holding value i.
        public ForEachComponentGroupFilter CreateForEachFilter<SharedComponent1>(List<SharedComponent1> sharedComponent1) where SharedComponent1 : struct, ISharedComponentData
        {
            object[] values = new object[sharedComponent1.Count];
            for (int i = 0; i < values.Length; i++) values[i] = sharedComponent1[i];
            return new ForEachComponentGroupFilter(this, typeof(SharedComponent1), values);
        }

        public ComponentDataArray<T> GetComponentDataArray<T>(ForEachComponentGroupFilter filter, int filterIndex) where T : struct, IComponentData
        {
            if (filter.m_Group != this) throw new ArgumentException("The filter was made by another group.");
            if ((uint)filterIndex >= (uint)filter.m_Values.Length) throw new IndexOutOfRangeException(nameof(filterIndex));
            return new ComponentDataArray<T>(m_Manager, m_Manager.Query(m_All, m_None, filter.m_Type, filter.m_Values[filterIndex]));
        }
    }

    /// <summary>The shared values a ComponentGroup.CreateForEachFilter call was given.</summary>
    public struct ForEachComponentGroupFilter
    {
        internal readonly ComponentGroup m_Group;
        internal readonly Type m_Type;
        internal readonly object[] m_Values;

        internal ForEachComponentGroupFilter(ComponentGroup group, Type type, object[] values)
        {
            m_Group = group;
            m_Type = type;
            m_Values = values;
        }

        public void Dispose() { }
    }
}
