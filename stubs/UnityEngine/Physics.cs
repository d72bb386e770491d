// Stand-in of Unity's BoxCollider, Physics2D and RaycastHit2D (plain: no physics; there are no 2D colliders, so 2D rays hit nothing).
namespace UnityEngine
{
    public class BoxCollider : Component
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Physics2D
    {
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            return new RaycastHit2D[0];
        }
    }

    public struct RaycastHit2D
    {
        Transform m_Transform;

        public Transform transform => m_Transform;
    }
}
