// Stand-in of Unity's TextureFormat (the formats the stand-ins use).
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }
}
