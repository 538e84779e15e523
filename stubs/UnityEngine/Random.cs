// Stand-in for UnityEngine.Random (Unity engine API): one shared System.Random.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed)
        {
            _random = new System.Random(seed);
        }

        /// <summary>min inclusive, max exclusive; min when they are equal; with max below min, (max, min].</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive == minInclusive)
            {
                return minInclusive;
            }
            if (maxExclusive < minInclusive)
            {
                return _random.Next(maxExclusive + 1, minInclusive + 1);
            }
            return _random.Next(minInclusive, maxExclusive);
        }

        /// <summary>Both ends inclusive (in either order).</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        /// <summary>In [0, 1], both ends inclusive.</summary>
        public static float value => (float)(_random.Next(0, 16777217) / 16777216.0);
    }
}
