// Stand-in for the Unity engine's Screen: a fixed 480x800 portrait screen.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 480;
        public static int height { get; private set; } = 800;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
