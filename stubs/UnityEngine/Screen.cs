// Stand-in for UnityEngine.Screen and Resolution (Unity engine API): no window; sizes held as values
// (1920x1080).
namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        /// <summary>Window size in pixels.</summary>
        public static int width { get; } = 1920;
        public static int height { get; } = 1080;

        /// <summary>The monitor's resolution (not the window's size).</summary>
        public static Resolution currentResolution { get; set; } =
            new Resolution { width = 1920, height = 1080, refreshRate = 60 };
    }
}
