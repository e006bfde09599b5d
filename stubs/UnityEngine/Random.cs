// Stand-in for UnityEngine's Random (the engine is not on this machine): a seedable generator; setting seed makes
// every later draw repeat.
namespace UnityEngine
{
    public sealed class Random
    {
        private static int s_Seed = System.Environment.TickCount;
        private static System.Random s_Random = new System.Random(s_Seed);

        public static int seed
        {
            get { return s_Seed; }
            set
            {
                s_Seed = value;
                s_Random = new System.Random(value);
            }
        }

        // A float in [min, max], both ends included.
        public static float Range(float min, float max)
        {
            return min + (float)s_Random.NextDouble() * (max - min);
        }

        // An int in [min, max), or min when max equals min; with max below min, in (max, min].
        public static int Range(int min, int max)
        {
            if (max > min) return min + s_Random.Next(max - min);
            if (max < min) return max + 1 + s_Random.Next(min - max);
            return min;
        }
    }
}
