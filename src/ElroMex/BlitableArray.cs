/*
 * Wraps one block of unmanaged memory holding Length values of type T, with an allocator label.
 * This lets a job carry an array as a plain struct. The memory is filled from a managed array or
 * left as allocated, read and written by index, copied back out with ToArray, and released with
 * Dispose.
 */
using System;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;

namespace ElroMex
{
    public struct BlitableArray<T> : IDisposable where T : struct
    {
        [NativeDisableUnsafePtrRestriction] unsafe void* m_Buffer;
        int m_Length;
		Allocator m_AllocatorLabel;

		public void Allocate(T[] array, Allocator allocator)
		{
			Allocate(array.Length, allocator);

			for (int i = 0; i < Length; i++)
				this[i] = array[i];
		}

		/// <summary>
		/// Sizes the block as size times the size of T, aligned for T. The bytes are not written
		/// here, so reading before writing returns whatever the block held.
		/// </summary>
		public unsafe void Allocate(int size, Allocator allocator)
		{
			m_AllocatorLabel = allocator;
			m_Length = size;
			int elementSize = UnsafeUtility.SizeOf<T>();
			m_Buffer = UnsafeUtility.Malloc(size * elementSize, UnsafeUtility.AlignOf<T>(), allocator);
		}

		public unsafe void Dispose()
		{
			// A struct that was never allocated keeps the default label, which is
			// Allocator.Invalid, so Dispose skips Free for it.
			if (m_AllocatorLabel != Allocator.Invalid)
				UnsafeUtility.Free(m_Buffer, m_AllocatorLabel);
		}

		/// <summary>
		/// Reads and writes the buffer directly with no range check, so index must lie in [0,
		/// Length).
		/// </summary>
		public unsafe T this[int index]
		{
			get { return UnsafeUtility.ReadArrayElement<T>(m_Buffer, index); }
			set { UnsafeUtility.WriteArrayElement(m_Buffer, index, value); }
		}

		public int Length { get { return m_Length; } }

		public T[] ToArray()
		{
			T[] array = new T[Length];

			for (int i = 0; i < Length; i++)
				array[i] = this[i];

			return array;
		}

		/// <summary>
		/// The conversion copies every element into a new managed array, so later writes to the
		/// buffer do not reach it.
		/// </summary>
		public static implicit operator T[](BlitableArray<T> array) => array.ToArray();
	}
}
