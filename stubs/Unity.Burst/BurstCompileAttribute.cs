// Stands in for Unity.Burst.BurstCompileAttribute.
using System;

namespace Unity.Burst
{
    /// <summary>Marks a job for the Burst compiler; jobs here run as plain C#.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
    public sealed class BurstCompileAttribute : Attribute { }
}
