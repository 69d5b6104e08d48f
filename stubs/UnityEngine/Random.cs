// Stand-in for UnityEngine.Random (Unity engine): a generator seeded anew at each launch, from GAME_RANDOM_SEED when set, so a run can be replayed.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random(LaunchSeed());

        public static void InitState(int seed) => s_Rng = new System.Random(seed);

        /// <summary>GAME_RANDOM_SEED when it holds a number, else the clock.</summary>
        internal static int LaunchSeed()
            => int.TryParse(Environment.GetEnvironmentVariable("GAME_RANDOM_SEED"), out int seed) ? seed : Environment.TickCount;

        /// <summary>min inclusive, max exclusive; min when the range is empty.</summary>
        public static int Range(int minInclusive, int maxExclusive)
            => maxExclusive > minInclusive ? s_Rng.Next(minInclusive, maxExclusive) : minInclusive;

        /// <summary>Both ends inclusive.</summary>
        public static float Range(float minInclusive, float maxInclusive)
            => minInclusive + (maxInclusive - minInclusive) * (s_Rng.Next(0, (1 << 24) + 1) / (float)(1 << 24));

        /// <summary>A uniformly distributed rotation.</summary>
        public static Quaternion rotation
        {
            get
            {
                double u1 = s_Rng.NextDouble(), u2 = s_Rng.NextDouble() * 2 * Math.PI, u3 = s_Rng.NextDouble() * 2 * Math.PI;
                double a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
