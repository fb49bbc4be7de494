// Stands in for Unity.Collections.LowLevel.Unsafe.UnsafeUtility.
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.InteropServices;
using Raw = System.Runtime.CompilerServices.Unsafe;

namespace Unity.Collections.LowLevel.Unsafe
{
    /// <summary>
    /// Real unmanaged memory (NativeMemory) and raw element access. Live blocks are tracked, so freeing
    /// a block twice, or one Malloc never returned, throws instead of corrupting the heap.
    /// </summary>
    public static unsafe class UnsafeUtility
    {
        static readonly HashSet<IntPtr> s_Live = new HashSet<IntPtr>();

        struct AlignProbe<T> where T : struct { public byte pad; public T value; }

        public static void* Malloc(long size, int alignment, Allocator allocator)
        {
            if (allocator == Allocator.Invalid) throw new ArgumentException("Allocator.Invalid", nameof(allocator));
            if (size < 0) throw new ArgumentOutOfRangeException(nameof(size));
            // Every allocator label except Invalid draws from the same NativeMemory heap in this
            // stub. Unity serves Temp, TempJob and Persistent from separate allocators with
            // different lifetimes.
            void* p = NativeMemory.AlignedAlloc((nuint)size, BitOperations.RoundUpToPowerOf2((uint)Math.Max(alignment, 1)));
            lock (s_Live) s_Live.Add((IntPtr)p);
            return p;
        }

        public static void Free(void* memory, Allocator allocator)
        {
            if (memory == null) return;
            lock (s_Live)
                if (!s_Live.Remove((IntPtr)memory))
                    throw new InvalidOperationException("UnsafeUtility.Free: the memory is not allocated by Malloc or was already freed.");
            NativeMemory.AlignedFree(memory);
        }

        public static int SizeOf<T>() where T : struct => Raw.SizeOf<T>();

        public static int AlignOf<T>() where T : struct => Raw.SizeOf<AlignProbe<T>>() - Raw.SizeOf<T>();

        public static T ReadArrayElement<T>(void* source, int index) where T : struct
        {
            if (source == null) throw new NullReferenceException("UnsafeUtility.ReadArrayElement on a null pointer.");
            return Raw.Read<T>((byte*)source + (long)index * Raw.SizeOf<T>());
        }

        public static void WriteArrayElement<T>(void* destination, int index, T value) where T : struct
        {
            if (destination == null) throw new NullReferenceException("UnsafeUtility.WriteArrayElement on a null pointer.");
            Raw.Write((byte*)destination + (long)index * Raw.SizeOf<T>(), value);
        }
    }
}
