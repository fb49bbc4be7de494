// Stand-in for the Unity.Profiling namespace (engine package): src/ imports it and uses nothing from it.
namespace Unity.Profiling
{
    internal static class _ { }
}
