// Stands in for UnityEngine.Random: System.Random underneath, reseeded by seed.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Random = new System.Random(0);
		static int s_Seed;

		public static int seed
		{
			get { return s_Seed; }
			set
			{
				s_Seed = value;
				s_Random = new System.Random(value);
			}
		}

		// 0 to 1, both included.
		public static float value { get { return (float)(s_Random.Next(0, 16777217) / 16777216.0); } }

		// min to max, both included.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// min included, max excluded (min when max <= min).
		public static int Range(int min, int max) { return max <= min ? min : s_Random.Next(min, max); }

		public static int RandomRange(int min, int max) { return Range(min, max); }
	}
}
