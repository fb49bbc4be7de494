// Stands in for Unity.Collections.LowLevel.Unsafe.NativeDisableUnsafePtrRestrictionAttribute.
using System;

namespace Unity.Collections.LowLevel.Unsafe
{
    /// <summary>Allows a raw pointer (or a struct holding one) in a job; informational here.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableUnsafePtrRestrictionAttribute : Attribute { }
}
