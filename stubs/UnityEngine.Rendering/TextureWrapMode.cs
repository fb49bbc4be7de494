// Stand-in for UnityEngine.TextureWrapMode (engine enum): texture addressing outside 0..1.
namespace UnityEngine
{
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
}
