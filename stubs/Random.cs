// Stands in for UnityEngine.Random: seeded the same on every start, so that runs repeat.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random source = new System.Random(1);

        internal static void Reset() { source = new System.Random(1); }

        public static float value { get { return (float)source.NextDouble(); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        public static int Range(int min, int max) { return max <= min ? min : source.Next(min, max); }
    }
}
