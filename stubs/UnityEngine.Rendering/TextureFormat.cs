// Stand-in for UnityEngine.TextureFormat (engine enum): pixel layout of a Texture2D.
namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5 }
}
