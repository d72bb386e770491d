// Namespaces src imports but takes nothing from (MiniJSON, UnityEngine.Rendering, .Networking, .SocialPlatforms): one hidden placeholder each.
namespace MiniJSON
{
    internal static class MiniJsonNamespacePlaceholder
    {
    }
}

namespace UnityEngine.Rendering
{
    internal static class RenderingNamespacePlaceholder
    {
    }
}

namespace UnityEngine.Networking
{
    internal static class NetworkingNamespacePlaceholder
    {
    }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class SocialPlatformsNamespacePlaceholder
    {
    }
}
