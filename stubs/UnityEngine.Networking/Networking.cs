// Namespace src imports but takes nothing from: one hidden placeholder.
namespace UnityEngine.Networking
{
    internal static class NetworkingNamespacePlaceholder
    {
    }
}
