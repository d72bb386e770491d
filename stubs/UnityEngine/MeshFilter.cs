// Stand-in of Unity's MeshFilter (holds the object's mesh).
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }
}
