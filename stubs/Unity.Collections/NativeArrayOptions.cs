// Stands in for Unity.Collections.NativeArrayOptions (engine native containers).
namespace Unity.Collections
{
    /// <summary>Whether a new NativeArray is zeroed; the managed stand-in is always zeroed.</summary>
    public enum NativeArrayOptions
    {
        UninitializedMemory = 0,
        ClearMemory = 1
    }
}
