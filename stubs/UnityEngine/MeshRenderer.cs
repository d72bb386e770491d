// Stand-in of Unity's MeshRenderer (plain: a Renderer, nothing is drawn).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
