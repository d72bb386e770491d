// Stand-in of Unity's Bounds (an axis-aligned box).
namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size) { extents = size * 0.5f; }

        public Vector3 size { get { return extents * 2f; } }
    }
}
