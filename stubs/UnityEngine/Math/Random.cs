// Stand-in for UnityEngine.Random (Unity 3/4 API): deterministic, from System.Random with a settable seed.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int s_Seed;
		static System.Random s_Rng = new System.Random(0);

		public static int seed
		{
			get { return s_Seed; }
			set { s_Seed = value; s_Rng = new System.Random(value); }
		}

		// In [0, 1], both ends included.
		public static float value => (float)(s_Rng.Next(int.MaxValue) / (double)(int.MaxValue - 1));

		// min and max included.
		public static float Range(float min, float max) => min + (max - min) * value;

		// max excluded; min when they are equal; in (max, min] when max < min.
		public static int Range(int min, int max)
		{
			if (min < max)
				return (int)(min + s_Rng.NextInt64((long)max - min));
			if (min > max)
				return (int)(min - s_Rng.NextInt64((long)min - max));
			return min;
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f)
						return v;
				}
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					float sqr = v.sqrMagnitude;
					if (sqr <= 1f && sqr > 1e-6f)
						return v / (float)Math.Sqrt(sqr);
				}
			}
		}
	}
}
