// Stand-in for UnityEngine.FilterMode (engine enum): texture sampling filter.
namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1 }
}
