// Stand-in for UnityEngine.TextureFormat (engine enum): pixel layout of a Texture2D.
namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
}
