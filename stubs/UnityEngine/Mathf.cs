// Stands in for UnityEngine.Mathf: float math helpers as Unity documents them.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		/// <summary>
		/// Deg2Rad, Rad2Deg, Acos and Clamp01 are internal here; Unity makes them public.
		/// </summary>
		internal const float Deg2Rad = PI / 180f;
		internal const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Asin(float f) { return (float)Math.Asin(f); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		internal static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }

		public static float Clamp(float value, float min, float max)
		{
			if (value < min) value = min;
			else if (value > max) value = max;
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min) value = min;
			else if (value > max) value = max;
			return value;
		}

		internal static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

		public static bool Approximately(float a, float b)
		{
			return Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), float.Epsilon * 8f);
		}

		// Gradient noise on the plane (Perlin's improved noise), scaled to about 0..1.
		static readonly int[] perm = BuildPermutation();

		static int[] BuildPermutation()
		{
			int[] p = new int[512];
			System.Random rng = new System.Random(0);
			int[] basePerm = new int[256];
			for (int i = 0; i < 256; i++) basePerm[i] = i;
			for (int i = 255; i > 0; i--)
			{
				int j = rng.Next(i + 1);
				int t = basePerm[i]; basePerm[i] = basePerm[j]; basePerm[j] = t;
			}
			for (int i = 0; i < 512; i++) p[i] = basePerm[i & 255];
			return p;
		}

		static float Fade(float t) { return t * t * t * (t * (t * 6f - 15f) + 10f); }
		static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

		static float Grad(int hash, float x, float y)
		{
			switch (hash & 7)
			{
				case 0: return x + y;
				case 1: return -x + y;
				case 2: return x - y;
				case 3: return -x - y;
				case 4: return x;
				case 5: return -x;
				case 6: return y;
				default: return -y;
			}
		}

		/// <summary>
		/// Built on a permutation shuffled by System.Random with seed 0, so values differ from
		/// Unity's at the same point; the result is clamped to 0..1, where Unity's may stray
		/// slightly past that range.
		/// </summary>
		public static float PerlinNoise(float x, float y)
		{
			double fx = Math.Floor(x), fy = Math.Floor(y);
			int xi = (int)((long)fx & 255), yi = (int)((long)fy & 255);
			float xf = (float)(x - fx), yf = (float)(y - fy);
			float u = Fade(xf), v = Fade(yf);
			int aa = perm[perm[xi] + yi], ab = perm[perm[xi] + yi + 1];
			int ba = perm[perm[xi + 1] + yi], bb = perm[perm[xi + 1] + yi + 1];
			float n = Lerp(Lerp(Grad(aa, xf, yf), Grad(ba, xf - 1f, yf), u),
				Lerp(Grad(ab, xf, yf - 1f), Grad(bb, xf - 1f, yf - 1f), u), v);
			return Clamp01(0.5f + n * 0.5f);
		}
	}
}
