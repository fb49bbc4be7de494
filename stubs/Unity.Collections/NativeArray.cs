// Stands in for Unity.Collections.NativeArray<T> (engine native containers).
using System;

namespace Unity.Collections
{
    /// <summary>
    /// Fixed-length array backed by a managed array; copies of the struct share the elements. Dispose
    /// releases this copy only (IsCreated false, Length 0); the indexer checks bounds.
    /// </summary>
    public struct NativeArray<T> : IDisposable where T : struct
    {
        T[] m_Buffer;
        int m_Length;

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length));
            if (allocator == Allocator.Invalid) throw new ArgumentException("Allocator.Invalid", nameof(allocator));
            m_Buffer = new T[length];
            m_Length = length;
        }

        /// <summary>Copies the elements of array.</summary>
        public NativeArray(T[] array, Allocator allocator) : this(array.Length, allocator)
        {
            Array.Copy(array, m_Buffer, array.Length);
        }

        /// <summary>A view over the first length elements of buffer, without copying (used by NativeList and other stand-ins).</summary>
        internal static NativeArray<T> View(T[] buffer, int length) => new NativeArray<T> { m_Buffer = buffer, m_Length = length };

        public int Length => m_Length;
        public bool IsCreated => m_Buffer != null;

        public T this[int index]
        {
            get { Check(index); return m_Buffer[index]; }
            set { Check(index); m_Buffer[index] = value; }
        }

        void Check(int index)
        {
            if ((uint)index >= (uint)m_Length)
                throw new IndexOutOfRangeException($"Index {index} is out of range of '{m_Length}' Length.");
        }

        public void Dispose()
        {
            m_Buffer = null;
            m_Length = 0;
        }
    }
}
