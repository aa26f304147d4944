// Stand-in for the Unity engine (UnityEngine): Random, a seedable xorshift128 generator like Unity's.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static uint s0, s1, s2, s3;

		static Random()
		{
			InitState(Environment.TickCount);
		}

		/// <summary> Seeds the generator; the same seed gives the same sequence. </summary>
		public static void InitState(int seed)
		{
			s0 = (uint)seed;
			s1 = s0 * 1812433253u + 1u;
			s2 = s1 * 1812433253u + 1u;
			s3 = s2 * 1812433253u + 1u;
		}

		static uint Next()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		/// <summary> A number in [0, 1], both ends included. </summary>
		public static float value
		{
			get { return (Next() & 0x7FFFFFu) / 8388607f; }
		}

		/// <summary> A float in [min, max], both ends included. </summary>
		public static float Range(float min, float max)
		{
			float t = value;
			return min + (max - min) * t;
		}

		/// <summary> An int in [min, max): max is excluded; min when they are equal; (max, min] when max is below min. </summary>
		public static int Range(int min, int max)
		{
			if (min < max)
				return (int)(min + (long)(Next() % (uint)((long)max - min)));
			if (min > max)
				return (int)(min - (long)(Next() % (uint)((long)min - max)));
			return min;
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(value * 2f - 1f, value * 2f - 1f, value * 2f - 1f);
					if (v.sqrMagnitude <= 1f)
						return v;
				}
			}
		}

		public static Quaternion rotation
		{
			get
			{
				while (true)
				{
					Quaternion q = new Quaternion(value * 2f - 1f, value * 2f - 1f, value * 2f - 1f, value * 2f - 1f);
					float d = Quaternion.Dot(q, q);
					if (d > 1E-4f && d <= 1f)
						return Quaternion.Normalize(q);
				}
			}
		}
	}
}
