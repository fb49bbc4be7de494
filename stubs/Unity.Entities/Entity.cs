// Stand-in for Unity.Entities.Entity (early entity system): an id (index + version) into the EntityManager.
using System;

namespace Unity.Entities
{
    /// <summary>Identifies an entity; a destroyed entity's id never comes back, so old copies stop existing.</summary>
    public struct Entity : IEquatable<Entity>
    {
        public int Index;
        public int Version;

        public static Entity Null { get { return new Entity(); } }

        public static bool operator ==(Entity a, Entity b) { return a.Index == b.Index && a.Version == b.Version; }
        public static bool operator !=(Entity a, Entity b) { return !(a == b); }
        public bool Equals(Entity other) { return this == other; }
        public override bool Equals(object obj) { return obj is Entity e && this == e; }
        public override int GetHashCode() { return Index * 397 ^ Version; }
        public override string ToString() { return "Entity(" + Index + ":" + Version + ")"; }
    }
}
