// Stands in for Unity.Collections.NativeArrayExtensions (engine native containers).
using System;

namespace Unity.Collections
{
    /// <summary>Linear search over a NativeArray (or a NativeList converted to one).</summary>
    public static class NativeArrayExtensions
    {
        /// <summary>Index of the first element equal to value, or -1.</summary>
        public static int IndexOf<T, U>(this NativeArray<T> array, U value) where T : struct, IEquatable<U>
        {
            for (int i = 0; i < array.Length; i++)
                if (array[i].Equals(value)) return i;
            return -1;
        }
    }
}
