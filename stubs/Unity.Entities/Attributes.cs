// Stand-in for the system attributes of Unity.Entities (early entity system): [Inject] and the update-order attributes the World reads.
using System;

namespace Unity.Entities
{
    /// <summary>On a system field: a group struct filled before each update, or another system (a barrier).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class InjectAttribute : Attribute { }

    /// <summary>The system updates before the given system or player-loop phase.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class UpdateBeforeAttribute : Attribute
    {
        internal readonly Type m_Type;
        public UpdateBeforeAttribute(Type systemType) { m_Type = systemType; }
    }

    /// <summary>The system updates after the given system or player-loop phase.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class UpdateAfterAttribute : Attribute
    {
        internal readonly Type m_Type;
        public UpdateAfterAttribute(Type systemType) { m_Type = systemType; }
    }
}
