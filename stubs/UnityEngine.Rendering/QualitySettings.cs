// Stand-in for UnityEngine.QualitySettings (engine): holds the vSync setting; nothing is presented.
namespace UnityEngine
{
    /// <summary>Quality settings; only the value src/ reads and writes.</summary>
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
