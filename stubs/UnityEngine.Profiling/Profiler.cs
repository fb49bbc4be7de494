// Stand-in for UnityEngine.Profiling.Profiler (engine): the temp allocator size is held as set; nothing is measured.
namespace UnityEngine.Profiling
{
    /// <summary>Profiler settings src/ touches.</summary>
    public static class Profiler
    {
        static uint s_TempAllocatorSize = 4u * 1024 * 1024;

        public static uint GetTempAllocatorSize() { return s_TempAllocatorSize; }

        public static bool SetTempAllocatorRequestedSize(uint size)
        {
            if (size == 0) return false;
            s_TempAllocatorSize = size;
            return true;
        }
    }
}
