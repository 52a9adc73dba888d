// Stand-in for the Unity engine: Random, a seedable source of random numbers.
namespace UnityEngine
{
	public static class Random
	{
		static int s_Seed = System.Environment.TickCount;
		static System.Random s_Random = new System.Random(s_Seed);

		public static int seed
		{
			get { return s_Seed; }
			set
			{
				s_Seed = value;
				s_Random = new System.Random(value);
			}
		}

		// 0 to 1, both included
		public static float value
		{
			get { return (float)(s_Random.Next(0, 16777217) / 16777216.0); }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min included, max excluded (the other way round when max < min)
		public static int Range(int min, int max)
		{
			if (max > min)
				return s_Random.Next(min, max);
			if (max < min)
				return s_Random.Next(max + 1, min + 1);
			return min;
		}
	}
}
