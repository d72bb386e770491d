// Namespace src imports but takes nothing from: one hidden placeholder.
namespace UnityEngine.Rendering
{
    internal static class RenderingNamespacePlaceholder
    {
    }
}
