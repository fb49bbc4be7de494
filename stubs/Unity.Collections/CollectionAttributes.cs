// Stands in for the job-safety attributes of Unity.Collections: ReadOnly, WriteOnly,
// DeallocateOnJobCompletion, NativeDisableParallelForRestriction.
using System;

namespace Unity.Collections
{
    /// <summary>Marks a container field as only read; informational here.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute { }

    /// <summary>Marks a container field as only written; informational here.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class WriteOnlyAttribute : Attribute { }

    /// <summary>A job field with this attribute is disposed right after the job runs (see IJobExtensions).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class DeallocateOnJobCompletionAttribute : Attribute { }

    /// <summary>Lets a parallel job write outside its own index; informational here.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableParallelForRestrictionAttribute : Attribute { }
}
