// Stands in for Unity.Collections.NativeList<T> (engine native containers).
using System;

namespace Unity.Collections
{
    /// <summary>
    /// Growable list on a managed array; copies of the struct share one storage, so an Add through one
    /// copy is seen by all and Dispose releases it for all. A default list reads as empty.
    /// </summary>
    public struct NativeList<T> : IDisposable where T : struct
    {
        sealed class Storage { public T[] items; public int length; }

        Storage m_Data;

        public NativeList(int initialCapacity, Allocator allocator)
        {
            if (allocator == Allocator.Invalid) throw new ArgumentException("Allocator.Invalid", nameof(allocator));
            m_Data = new Storage { items = new T[Math.Max(initialCapacity, 1)] };
        }

        public bool IsCreated => m_Data != null && m_Data.items != null;
        public int Length => IsCreated ? m_Data.length : 0;

        public T this[int index]
        {
            get { Check(index); return m_Data.items[index]; }
            set { Check(index); m_Data.items[index] = value; }
        }

        void Check(int index)
        {
            if ((uint)index >= (uint)Length)
                throw new IndexOutOfRangeException($"Index {index} is out of range in NativeList of '{Length}' Length.");
        }

        public void Add(T value)
        {
            if (!IsCreated) throw new ObjectDisposedException("NativeList");
            if (m_Data.length == m_Data.items.Length) Array.Resize(ref m_Data.items, m_Data.items.Length * 2);
            m_Data.items[m_Data.length++] = value;
        }

        public void Clear()
        {
            if (IsCreated) m_Data.length = 0;
        }

        public T[] ToArray()
        {
            var result = new T[Length];
            if (result.Length > 0) Array.Copy(m_Data.items, result, result.Length);
            return result;
        }

        public void Dispose()
        {
            if (m_Data != null) { m_Data.items = null; m_Data.length = 0; }
        }

        /// <summary>A view of the current elements without copying; it goes stale once the list grows.</summary>
        public static implicit operator NativeArray<T>(NativeList<T> list) =>
            list.IsCreated ? NativeArray<T>.View(list.m_Data.items, list.m_Data.length) : default;
    }
}
