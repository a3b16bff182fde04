// Stand-in for UnityEngine.Random (Unity engine): pseudo-random numbers (int range exclusive, float range and value in [0, 1)).
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random sRandom = new System.Random();

        public static float value { get { return (float)sRandom.NextDouble(); } }

        public static float Range(float min, float max) { return min + (max - min) * (float)sRandom.NextDouble(); }

        public static int Range(int min, int max) { return max > min ? sRandom.Next(min, max) : min; }
    }
}
