// Stand-in for UnityEngine.Gradient (engine colour type): only held in a serialized field, so it has no members.
namespace UnityEngine
{
    /// <summary>A colour gradient asset value; nothing in src/ reads it.</summary>
    public class Gradient
    {
    }
}
