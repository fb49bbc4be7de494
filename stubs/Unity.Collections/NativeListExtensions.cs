// Stands in for Unity.Collections.NativeListExtensions (engine native containers).
using System;

namespace Unity.Collections
{
    /// <summary>Linear search callable directly on a NativeList.</summary>
    public static class NativeListExtensions
    {
        /// <summary>Index of the first element equal to value, or -1.</summary>
        public static int IndexOf<T, U>(this NativeList<T> list, U value) where T : struct, IEquatable<U>
        {
            return NativeArrayExtensions.IndexOf<T, U>(list, value);
        }
    }
}
