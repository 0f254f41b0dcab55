// Stand-in for Unity's UnityEngine.Random (engine not available here); backed by System.Random, seedable via InitState.
namespace UnityEngine {
	public static class Random {
		/// <summary>
		/// Unity's Random uses its own generator, so a seed passed to InitState gives
		/// System.Random's sequence here, not the values Unity gives for that seed.
		/// </summary>
		static System.Random s_Rng = new System.Random();

		public static void InitState(int seed) {
			s_Rng = new System.Random(seed);
		}

		// Uniform in [0, 1], both ends inclusive as in Unity.
		public static float value => (float)(s_Rng.Next() / (double)(int.MaxValue - 1));

		public static float Range(float minInclusive, float maxInclusive) {
			return minInclusive + (maxInclusive - minInclusive) * value;
		}

		public static int Range(int minInclusive, int maxExclusive) {
			if (minInclusive < maxExclusive) return (int)(minInclusive + (long)(s_Rng.NextDouble() * ((long)maxExclusive - minInclusive)));
			if (minInclusive > maxExclusive) return (int)(minInclusive - (long)(s_Rng.NextDouble() * ((long)minInclusive - maxExclusive)));
			return minInclusive;
		}

		public static Vector2 insideUnitCircle {
			get {
				double angle = s_Rng.NextDouble() * 2.0 * System.Math.PI;
				double radius = System.Math.Sqrt(value);
				return new Vector2((float)(System.Math.Cos(angle) * radius), (float)(System.Math.Sin(angle) * radius));
			}
		}

		public static Vector3 onUnitSphere {
			get {
				double z = 2.0 * s_Rng.NextDouble() - 1.0;
				double angle = s_Rng.NextDouble() * 2.0 * System.Math.PI;
				double r = System.Math.Sqrt(1.0 - z * z);
				return new Vector3((float)(r * System.Math.Cos(angle)), (float)(r * System.Math.Sin(angle)), (float)z);
			}
		}

		public static Vector3 insideUnitSphere => onUnitSphere * (float)System.Math.Pow(value, 1.0 / 3.0);
	}
}
