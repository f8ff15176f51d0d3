// Stand-in for the Unity engine (UnityEngine.Random): the engine's random numbers (seedable with InitState).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        public static float value { get { return (float)rng.NextDouble(); } }

        public static float Range(float min, float max) { return min + (max - min) * (float)rng.NextDouble(); }

        // Int range: max excluded; an empty range gives min.
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return rng.Next(min, max);
        }

    }
}
