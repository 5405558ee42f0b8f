// Stand-in for UnityEngine.Random (engine maths): a seeded xorshift128 generator with Unity's ranges (int max exclusive, float max inclusive).
using System;

namespace UnityEngine
{
	public static class Random
	{
		struct State
		{
			internal uint s0, s1, s2, s3;
		}

		static State current = Seeded(Environment.TickCount);

		static State Seeded(int seed)
		{
			// Unity seeds xorshift128 with a small linear-congruential run from the seed.
			State s;
			s.s0 = (uint)seed;
			s.s1 = s.s0 * 1812433253u + 1u;
			s.s2 = s.s1 * 1812433253u + 1u;
			s.s3 = s.s2 * 1812433253u + 1u;
			return s;
		}

		/// <summary>Starts the sequence again from a seed, so that what follows repeats.</summary>
		public static void InitState(int seed) { current = Seeded(seed); }

		static uint NextUInt()
		{
			uint t = current.s0 ^ (current.s0 << 11);
			current.s0 = current.s1;
			current.s1 = current.s2;
			current.s2 = current.s3;
			current.s3 = current.s3 ^ (current.s3 >> 19) ^ t ^ (t >> 8);
			return current.s3;
		}

		// In [0, 1], both ends included.
		static float NextFloat() { return (NextUInt() & 0x7FFFFFu) / 8388607f; }

		public static float value { get { return NextFloat(); } }

		public static float Range(float minInclusive, float maxInclusive)
		{
			float t = NextFloat();
			return minInclusive + (maxInclusive - minInclusive) * t;
		}

		// max is excluded unless it equals min; with max < min the result lies in (max, min].
		public static int Range(int minInclusive, int maxExclusive)
		{
			if(minInclusive == maxExclusive) return minInclusive;
			if(maxExclusive > minInclusive)
			{
				uint span = (uint)(maxExclusive - minInclusive);
				return (int)(minInclusive + NextUInt() % span);
			}
			else
			{
				uint span = (uint)(minInclusive - maxExclusive);
				return (int)(minInclusive - NextUInt() % span);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while(true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if(p.sqrMagnitude <= 1f) return p;
				}
			}
		}
	}
}
