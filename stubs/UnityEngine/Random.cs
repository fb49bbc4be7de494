// Stand-in for UnityEngine.Random (engine random numbers): seeded with a fixed seed so runs repeat.
namespace UnityEngine
{
    /// <summary>Random ranges from one System.Random seeded with 12345 at start.</summary>
    public static class Random
    {
        static readonly System.Random s_Rng = new System.Random(12345);

        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max) { return min + (float)s_Rng.NextDouble() * (max - min); }

        /// <summary>An int in [min, max); min when the range is empty.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? s_Rng.Next(min, max) : s_Rng.Next(max + 1, min + 1);
        }
    }
}
