// Stand-in of Spine's Unity components and assets (plain: no skeleton data; Initialize gives a unit quad mesh).
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonDataAsset : Object
    {
        public AtlasAsset[] atlasAssets = new AtlasAsset[0];

        /// <summary>
        /// Clear does nothing here, while Spine's Clear drops the skeleton data it has cached.
        /// </summary>
        public void Clear()
        {
        }
    }

    public class AtlasAsset : Object
    {
        public Material[] materials = new Material[0];

        public void Clear()
        {
        }
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;

        public virtual void Initialize(bool overwrite)
        {
            var filter = GetComponent<MeshFilter>();
            if (filter == null)
            {
                filter = gameObject.AddComponent<MeshFilter>();
            }
            var mesh = new Mesh();
            mesh.vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) };
            mesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
            mesh.SetTriangles(new[] { 0, 2, 1, 2, 3, 1 }, 0);
            filter.mesh = mesh;
            if (GetComponent<MeshRenderer>() == null)
            {
                gameObject.AddComponent<MeshRenderer>();
            }
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public Spine.AnimationState state;

        /// <summary>
        /// The state exists from construction here, while in Spine it is created by Initialize.
        /// </summary>
        public SkeletonAnimation()
        {
            state = new Spine.AnimationState(this);
        }
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        Spine.AnimationState state;

        public Spine.AnimationState AnimationState => state ??= new Spine.AnimationState(this);
    }
}
