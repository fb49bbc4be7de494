// Stand-in for Unity.Entities.ComponentType (early entity system): a component type with its access mode, for GetComponentGroup.
using System;

namespace Unity.Entities
{
    /// <summary>A data, shared-data or component-object type, required (read-write or read-only) or excluded (Subtractive).</summary>
    public struct ComponentType
    {
        internal enum Access { ReadWrite, ReadOnly, Subtractive }

        internal Type m_Type;
        internal Access m_Access;

        internal ComponentType(Type type, Access access) { m_Type = type; m_Access = access; }

        public static ComponentType Create<T>() { return new ComponentType(typeof(T), Access.ReadWrite); }
        public static ComponentType ReadOnly<T>() { return new ComponentType(typeof(T), Access.ReadOnly); }
        public static ComponentType Subtractive<T>() { return new ComponentType(typeof(T), Access.Subtractive); }

        public static implicit operator ComponentType(Type type) { return new ComponentType(type, Access.ReadWrite); }
    }
}
