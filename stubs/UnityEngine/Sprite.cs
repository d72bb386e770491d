// Stand-in of Unity's Sprite (plain: a named placeholder).
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        internal Sprite() { }
    }
}
