// Stand-in for UnityEngine.Canvas (engine UI): the root of a UI tree; enabling it only holds the flag.
namespace UnityEngine
{
    /// <summary>A UI root; draws nothing.</summary>
    public class Canvas : Behaviour
    {
    }
}
