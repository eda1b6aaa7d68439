// Stand-in for UnityEngine's Screen, ScreenOrientation and SleepTimeout (Unity engine is not
// available here): a fixed 1080x1920 portrait screen whose settings are kept.
namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        public static float dpi = 420f;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait = true, autorotateToPortraitUpsideDown = true,
            autorotateToLandscapeLeft = true, autorotateToLandscapeRight = true;
    }
}
