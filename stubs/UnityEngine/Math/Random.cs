// Stand-in for Unity's Random: a seedable xorshift128 generator. Same API and ranges as Unity
// (InitState, value, Range); the number sequence for a given seed is not Unity's.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static uint s_x;
		private static uint s_y;
		private static uint s_z;
		private static uint s_w;

		static Random()
		{
			InitState(Environment.TickCount);
		}

		// Seeds the generator: the same seed gives the same sequence.
		public static void InitState(int seed)
		{
			s_x = (uint)seed;
			s_y = s_x * 1812433253u + 1u;
			s_z = s_y * 1812433253u + 1u;
			s_w = s_z * 1812433253u + 1u;
		}

		private static uint NextUInt()
		{
			uint t = s_x ^ (s_x << 11);
			s_x = s_y;
			s_y = s_z;
			s_z = s_w;
			s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
			return s_w;
		}

		// A random float in [0, 1], both ends inclusive.
		public static float value
		{
			get { return (NextUInt() & 0x7FFFFFu) / 8388607f; }
		}

		// A random float in [minInclusive, maxInclusive].
		public static float Range(float minInclusive, float maxInclusive)
		{
			return minInclusive + (maxInclusive - minInclusive) * value;
		}

		// A random int in [minInclusive, maxExclusive); minInclusive when the two are equal
		// (and in (maxExclusive, minInclusive] when max < min).
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive)
			{
				return (int)(minInclusive + (long)(NextUInt() % (ulong)((long)maxExclusive - minInclusive)));
			}
			if (minInclusive > maxExclusive)
			{
				return (int)(minInclusive - (long)(NextUInt() % (ulong)((long)minInclusive - maxExclusive)));
			}
			return minInclusive;
		}
	}
}
