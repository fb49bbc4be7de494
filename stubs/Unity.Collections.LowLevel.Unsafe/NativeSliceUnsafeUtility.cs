// Stands in for Unity.Collections.LowLevel.Unsafe.NativeSliceUnsafeUtility.
using System;

namespace Unity.Collections.LowLevel.Unsafe
{
    /// <summary>Wraps existing memory in a NativeSlice without copying.</summary>
    public static class NativeSliceUnsafeUtility
    {
        /// <summary>length elements, stride bytes apart, starting at dataPointer.</summary>
        public static unsafe NativeSlice<T> ConvertExistingDataToNativeSlice<T>(void* dataPointer, int stride, int length) where T : struct
        {
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length));
            if (stride < 0) throw new ArgumentOutOfRangeException(nameof(stride));
            return new NativeSlice<T>(dataPointer, stride, length);
        }
    }
}
