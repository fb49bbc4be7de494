// Stand-in for UnityEngine.FullScreenMode (engine enum): the window mode Screen holds.
namespace UnityEngine
{
    public enum FullScreenMode { FullScreenWindow = 1, Windowed = 3 }
}
