// Stand-in for Unity's Random: a seedable generator (Random.InitState) with Unity's ranges.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed) { generator = new System.Random(seed); }

        // Float range: min inclusive, max inclusive.
        public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
        // Int range: min inclusive, max exclusive; answers min when max <= min.
        public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }

        public static float value { get { return (float)generator.NextDouble(); } }

    }
}
