// Namespace src imports but takes nothing from: one hidden placeholder.
namespace MiniJSON
{
    internal static class MiniJsonNamespacePlaceholder
    {
    }
}
