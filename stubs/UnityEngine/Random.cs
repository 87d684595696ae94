// Stands in for Unity's Random: one System.Random behind Range, value and rotation;
// InitState(seed) makes a run repeat.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		public static void InitState(int seed) { rng = new System.Random(seed); }

		// [0, 1], both ends included
		public static float value { get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); } }

		// max included
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// max excluded
		public static int Range(int min, int max) { return rng.Next(min, max); }

		// uniform over all rotations
		public static Quaternion rotation {
			get {
				float u1 = value, a = value * 2 * Mathf.PI, b = value * 2 * Mathf.PI;
				float s1 = Mathf.Sqrt(1 - u1), s2 = Mathf.Sqrt(u1);
				return new Quaternion(s1 * Mathf.Sin(a), s1 * Mathf.Cos(a), s2 * Mathf.Sin(b), s2 * Mathf.Cos(b));
			}
		}
	}
}
