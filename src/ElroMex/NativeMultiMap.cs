/*
 * Maps each key to a list of values. Keys sit in a NativeList and their lists in a parallel
 * managed List, so key index i owns bucket i, and bucketCount counts both. Each lookup is a linear
 * IndexOf over the keys. Because the map is a struct, copies share both lists but each copy holds
 * its own bucketCount.
 */
using System.Collections.Generic;

namespace ElroMex
{
    using Unity.Collections;

    public struct NativeMultiMap<TKey, TValue>
        where TKey : struct, System.IEquatable<TKey>
        where TValue : struct
    {
        List<List<TValue>> m_Buckets;
        NativeList<TKey> m_BucketIndices;
        public int bucketCount;

        /// <summary>
        /// capacity only presizes the lists. alloc sets the NativeList's lifetime, which Dispose
        /// ends.
        /// </summary>
        public NativeMultiMap(int capacity, Allocator alloc)
        {
            m_Buckets = new List<List<TValue>>(capacity);
            m_BucketIndices = new NativeList<TKey>(capacity, alloc);
            bucketCount = 0;
        }

        public void Dispose()
        {
            Clear();

            if (m_BucketIndices.IsCreated)
                m_BucketIndices.Dispose();
        }

        /// <summary>
        /// Empties every bucket before dropping them. The key list keeps its native memory, so the
        /// map can be refilled.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < bucketCount; i++)
            {
                var bucket = m_Buckets[i];
                bucket.Clear();
            }

            m_Buckets.Clear();

            if (m_BucketIndices.IsCreated)
                m_BucketIndices.Clear();

            bucketCount = 0;
        }

        public void Add(TKey key, TValue value)
        {
            var bucketIndex = 0;
            // A new key is appended to both lists at index bucketCount, which keeps key and bucket
            // indices aligned.
            if ((bucketIndex = m_BucketIndices.IndexOf(key)) >= 0)
            {
                var bucket = m_Buckets[bucketIndex];
                bucket.Add(value);
            }
            else
            {
                bucketIndex = bucketCount;

                m_BucketIndices.Add(key);
                m_Buckets.Add(new List<TValue>(32));
                m_Buckets[bucketCount].Add(value);

                bucketCount++;
            }
        }

        /// <summary>
        /// Like Add, but returns false and leaves the bucket unchanged when the key already holds
        /// an equal value. A new key always succeeds.
        /// </summary>
        public bool TryUniqueAdd(TKey key, TValue value)
        {
            var bucketIndex = 0;
            if ((bucketIndex = m_BucketIndices.IndexOf(key)) >= 0)
            {
                var bucket = m_Buckets[bucketIndex];

                if (bucket.Contains(value))
                    return false;

                bucket.Add(value);

                return true;
            }
            else
            {
                bucketIndex = bucketCount;

                m_BucketIndices.Add(key);
                m_Buckets.Add(new List<TValue>(32));
                m_Buckets[bucketCount].Add(value);

                bucketCount++;

                return true;
            }
        }

        /// <summary>
        /// result is the live bucket, so sorting or editing it changes the map. An unknown key
        /// gives null and false.
        /// </summary>
        public bool GetValues(TKey key, out List<TValue> result)
        {
            var bucketIndex = 0;
            if ((bucketIndex = m_BucketIndices.IndexOf(key)) >= 0)
                result = m_Buckets[bucketIndex];
            else
                result = null;

            return bucketIndex >= 0;
        }

        /// <summary>
        /// Hands out the map's own key list, not a copy.
        /// </summary>
        public void GetKeys(out NativeList<TKey> result)
        {
            result = m_BucketIndices;
        }

        public int GetValueCount(TKey key)
        {
            var bucketIndex = 0;
            if ((bucketIndex = m_BucketIndices.IndexOf(key)) >= 0)
            {
                return m_Buckets[bucketIndex].Count;
            }

            return 0;
        }
    }
}
