// Stand-in for the Unity engine's Time: each frame of the host advances a fixed 1/60 s, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        const float FrameSeconds = 1f / 60f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale = 1f;

        internal static void Advance()
        {
            deltaTime = FrameSeconds * timeScale;
            time += deltaTime;
            realtimeSinceStartup += FrameSeconds;
        }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = 0f;
            timeScale = 1f;
        }
    }
}
