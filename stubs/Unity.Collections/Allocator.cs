// Stands in for Unity.Collections.Allocator (engine native containers).
namespace Unity.Collections
{
    /// <summary>Lifetime label of a native allocation; Invalid is the default (zero) value.</summary>
    public enum Allocator
    {
        Invalid = 0,
        Temp = 2,
        TempJob = 3,
        Persistent = 4
    }
}
