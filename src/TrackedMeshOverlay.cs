using UnityEngine;

namespace PrincessMirror
{
    public class TrackedMeshOverlay : MonoBehaviour
    {
        public Mesh[] meshes;
    }
}
