// Stands in for UnityEngine.Screen: the device's screen, 1280x720 unless the host sets Host.ScreenWidth/Height.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return Host.ScreenWidth; } }
        public static int height { get { return Host.ScreenHeight; } }
        public static int sleepTimeout { get; set; } = -2;
    }
}
