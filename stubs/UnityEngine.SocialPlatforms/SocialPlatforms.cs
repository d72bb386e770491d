// Namespace src imports but takes nothing from: one hidden placeholder.
namespace UnityEngine.SocialPlatforms
{
    internal static class SocialPlatformsNamespacePlaceholder
    {
    }
}
