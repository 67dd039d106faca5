// Stand-in for Unity: Screen holds a size (default 1280x720, set with EngineHost.SetScreenSize), a dpi and the
// settings the code writes (sleepTimeout, orientation, fullScreen...). There is no display.
namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public sealed partial class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed partial class Screen
    {
        internal const int DefaultWidth = 1280, DefaultHeight = 720;
        static int s_Width = DefaultWidth, s_Height = DefaultHeight;

        public static int width => s_Width;
        public static int height => s_Height;
        public static float dpi { get; internal set; } = 96f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            fullScreen = fullscreen;
            // The new size takes effect at once here, while Unity applies a resolution change when
            // the current frame ends.
            EngineHost.SetScreenSize(width, height);
        }

        /// <summary>
        /// The refresh rate is dropped here; Unity passes it on to the display.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);

        internal static void SetSize(int w, int h) { s_Width = w; s_Height = h; }

        internal static void Reset()
        {
            s_Width = DefaultWidth; s_Height = DefaultHeight; dpi = 96f;
            sleepTimeout = SleepTimeout.SystemSetting; orientation = ScreenOrientation.LandscapeLeft;
            fullScreen = false; fullScreenMode = FullScreenMode.Windowed;
        }
    }
}
