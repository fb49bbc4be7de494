// Stand-in for UnityEngine.Rendering.ShadowCastingMode (engine enum): how a drawn mesh casts shadows; kept, never used.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { }
}
