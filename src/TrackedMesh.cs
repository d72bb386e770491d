using UnityEngine;

namespace PrincessMirror
{
    // One decoration on the face, drawn by the TextureMappingHelper on its object.
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer), typeof(TextureMappingHelper))]
    public class TrackedMesh : MonoBehaviour
    {
        public TextureMappingHelper TextureMapHelper
        {
            get { return GetComponent<TextureMappingHelper>(); }
        }
    }
}
