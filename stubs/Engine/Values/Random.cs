// Stand-in for UnityEngine.Random: a seedable xorshift generator shared by the whole game.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only InitState, value and Range of Unity's Random are declared here.
    /// </summary>
    public static class Random
    {
        static uint s0, s1, s2, s3;
        static bool seeded;

        static uint Mix(ref uint z)
        {
            z += 0x9E3779B9u;
            uint v = (z ^ (z >> 16)) * 0x85EBCA6Bu;
            v = (v ^ (v >> 13)) * 0xC2B2AE35u;
            return v ^ (v >> 16);
        }

        public static void InitState(int seed)
        {
            uint z = (uint)seed;
            s0 = Mix(ref z); s1 = Mix(ref z); s2 = Mix(ref z); s3 = Mix(ref z);
            if ((s0 | s1 | s2 | s3) == 0) s0 = 1;
            seeded = true;
        }

        static uint Next()
        {
            if (!seeded) InitState(Environment.TickCount);
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        public static float value => (Next() & 0x7FFFFFu) / (float)0x7FFFFF;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return (int)(minInclusive + Next() % (uint)((long)maxExclusive - minInclusive));
            if (minInclusive > maxExclusive) return (int)(minInclusive - Next() % (uint)((long)minInclusive - maxExclusive));
            return minInclusive;
        }
    }
}
