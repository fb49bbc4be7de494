// Stand-in for UnityEngine.Screen (engine): a fixed list of modes and the current mode, held as set.
namespace UnityEngine
{
    /// <summary>The display: 1920x1080 in FullScreenWindow mode at first; SetResolution changes the held values.</summary>
    public static class Screen
    {
        static readonly Resolution[] s_Resolutions =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 2560, height = 1440, refreshRate = 60 },
        };
        static Resolution s_Current = s_Resolutions[1];

        public static Resolution[] resolutions { get { return (Resolution[])s_Resolutions.Clone(); } }
        public static Resolution currentResolution { get { return s_Current; } }
        public static int width { get { return s_Current.width; } }
        public static int height { get { return s_Current.height; } }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
        {
            s_Current = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate };
            fullScreenMode = fullscreenMode;
        }
    }
}
