// Stand-in for Unity's UnityEngine.Random: not Unity; System.Random underneath (int Range excludes max, float Range includes it).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();
		static int seedValue;

		public static int seed {
			get { return seedValue; }
			set { seedValue = value; rng = new System.Random(value); }
		}

		public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);

		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

		public static float Range(float min, float max) => min + (max - min) * value;
	}
}
