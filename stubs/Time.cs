// Stands in for UnityEngine.Time: simulated time, one fixed step a frame.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1;

        internal static void Advance(float step)
        {
            deltaTime = step * timeScale;
            time += deltaTime;
            realtimeSinceStartup += step;
        }

        // The real-time clock runs on, as a device's does, for the game's statics that outlive a Reset.
        internal static void Reset()
        {
            deltaTime = time = 0;
            timeScale = 1;
        }
    }
}
