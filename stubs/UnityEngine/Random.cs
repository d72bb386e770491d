// Stand-in of Unity's Random (System.Random inside).
namespace UnityEngine
{
    public sealed class Random
    {
        static readonly System.Random rng = new System.Random();

        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    }
}
