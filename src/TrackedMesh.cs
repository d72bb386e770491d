using UnityEngine;

namespace PrincessMirror
{
    public class TrackedMesh : MonoBehaviour
    {
        public TextureMappingHelper TextureMapHelper;
    }
}
