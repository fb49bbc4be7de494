// Stands in for Unity.Collections.NativeSlice<T> (engine native containers).
using System;
using System.Runtime.CompilerServices;

namespace Unity.Collections
{
    /// <summary>
    /// Strided view over raw memory (pointer, stride in bytes, length); the indexer reads and writes
    /// that memory directly. The caller keeps the memory alive and pinned. Made by NativeSliceUnsafeUtility.
    /// </summary>
    public unsafe struct NativeSlice<T> where T : struct
    {
        byte* m_Ptr;
        int m_Stride;
        int m_Length;

        internal NativeSlice(void* ptr, int stride, int length)
        {
            m_Ptr = (byte*)ptr;
            m_Stride = stride;
            m_Length = length;
        }

        public int Length => m_Length;

        public T this[int index]
        {
            get { Check(index); return Unsafe.ReadUnaligned<T>(m_Ptr + (long)index * m_Stride); }
            set { Check(index); Unsafe.WriteUnaligned(m_Ptr + (long)index * m_Stride, value); }
        }

        void Check(int index)
        {
            if ((uint)index >= (uint)m_Length)
                throw new IndexOutOfRangeException($"Index {index} is out of range of '{m_Length}' Length.");
        }
    }
}
