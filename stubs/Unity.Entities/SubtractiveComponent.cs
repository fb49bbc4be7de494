// Stand-in for Unity.Entities.SubtractiveComponent<T> (early entity system): in an injected group, excludes entities having T.
namespace Unity.Entities
{
    /// <summary>Exclusion filter field of an injected group; holds nothing.</summary>
    public struct SubtractiveComponent<T> { }
}
