// Stands in for Unity's Random: a seedable generator (System.Random) behind Range, value and seed.
namespace UnityEngine
{
	public sealed class Random
	{
		static int seed_ = System.Environment.TickCount;
		static System.Random rng_ = new System.Random(seed_);

		public static int seed { get { return seed_; } set { seed_ = value; rng_ = new System.Random(value); } }

		///<summary>A float in [min, max] (both ends included).</summary>
		public static float Range(float min, float max) { return min + (float)rng_.NextDouble() * (max - min); }
		///<summary>An int in [min, max) (max excluded), or min when max &lt;= min.</summary>
		public static int Range(int min, int max) { return max <= min ? min : rng_.Next(min, max); }
		public static float value { get { return (float)rng_.NextDouble(); } }
	}
}
