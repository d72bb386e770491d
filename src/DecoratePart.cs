/*
 * Describes one decorative piece drawn on a tracked mesh. FillContentTo copies the serialized
 * settings into the mesh's TextureMappingHelper, loads textures and materials through LoadAssets,
 * and then prepares the chosen render type: it picks or builds a mesh, or sets up a Spine skeleton
 * animation. GetMesh first looks for a mesh by name in the overlay. If none matches, CalculatMesh
 * builds one: a 48-vertex premade mesh, a 10 by 100 grid, or a 100-unit quad. LoadAssets replaces
 * the textures and materials arrays on every fill, so the code after it always reads the current
 * part's assets.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using PrincessMirror;

[Serializable]
public class DecoratePart
{

    /// <summary>
    /// Holds a RenderType value as an int; FillContentTo casts it and CalculatMesh compares it.
    /// </summary>
    public int renderType;
    public double pivotX;
    public double pivotY;
    public string name;
    public double width;
    public double height;
    public double offsetX;
    public double offsetY;
    public double offsetZ;
    public int sortingOrder;
    /// <summary>
    /// A scale of zero is treated as 1 by FillContentTo.
    /// </summary>
    public double scaleX;
    public double scaleY;
    [SerializeField]
    public SequenceFrameInfo[] sequenceInfo;
    public string spineName;
    public string spineData;
    /// <summary>
    /// Asset names resolved through a path function of the part name; material i receives texture
    /// i.
    /// </summary>
    public string[] texs;
    public string[] mats;
    public string setName;
    [NonSerialized]
    public Texture2D[] textures;
    [NonSerialized]
    public Material[] materials;
    [NonSerialized]
    public int[] preMeshIndices;
    public string meshName;
    public int fixedAnchor;
    public string tweenName;
    public double delay;
    public bool playOnce;
    public bool isOnly;
    /// <summary>
    /// Selects which mesh CalculatMesh builds when no overlay mesh is named meshName.
    /// </summary>
    public int preMeshId;
    /// <summary>
    /// With exactly two entries, the first plays as an intro and the second follows it.
    /// </summary>
    public string[] spineAnimationName;

    public DecoratePart()
    {
        name = string.Empty;
    }

    public DecoratePart(string n)
    {
        name = n;
    }

    public void LoadAssets(RenderType rt)
    {
        // Both arrays are required. Otherwise textures and materials keep their earlier values,
        // which are null on a fresh part, so FillContentTo logs an error and returns.
        if (this.texs == null || this.mats == null)
        {
            Log.d(string.Format("decorate info of [{0}] does not have textures or materials", name));
            return;
        }
        // SPINE resolves both textures and materials with GetDecorateSpineData; every other type
        // uses the texture path.
        Func<string, string, string> getPath = C.GetDecorateTexPath;

        switch (rt)
        {
            case RenderType.SINGLE:
                getPath = C.GetDecorateTexPath;
                break;
            case RenderType.PREMADEMESH:
                getPath = C.GetDecorateTexPath;
                break;
            case RenderType.SPINE:
                getPath = C.GetDecorateSpineData;
                break;
            default:
                break;
        }


        textures = new Texture2D[this.texs.Length];
        for (int i = 0; i < this.texs.Length; i++)
        {

            string texname = texs[i];
            // An empty name after index 0 reuses the first texture, so texs {"a", ""} gives
            // textures[1] equal to textures[0]. An empty name at index 0 is still loaded.
            if (string.IsNullOrEmpty(texname) && i != 0)
            {
                textures[i] = textures[0];
            }
            else
            {

                string path = getPath(name, this.texs[i]);
                Log.d("TEX: " + path);
                Texture2D t = Resources.Load<Texture2D>(path);
                if (t == null)
                {
                    // A failed load falls back to white, so later mainTexture assignments never
                    // receive null from here.
                    t = Texture2D.whiteTexture;
                    Log.d("TEX Load failed " + path);
                }
                textures[i] = t;
            }
        }

        materials = new Material[mats.Length];

        for (int i = 0; i < this.mats.Length; i++)
        {
            string matname = getPath(name, mats[i]);

            Material mat = Resources.Load<Material>(matname);
            if (mat != null)
            {
                // Each part gets its own material copy, so setting mainTexture does not change the
                // shared asset.
                materials[i] = UnityEngine.Object.Instantiate(mat);
            }
            // A material that failed to load leaves a null slot that is only logged.
            if (materials[i] != null)
            {
                materials[i].mainTexture = textures[i];
            }
            else
            {
                Log.d(string.Format("texture [{0}] can not set to material {1}", textures[i].name, matname));
            }
        }
    }

    public void FillContentTo(TrackedMesh tm, TrackedMeshOverlay meshOverlay)
    {
        TextureMappingHelper tmh = tm.TextureMapHelper;
        // The helper is reset before the new settings are applied.
        tmh.Reset();
        tmh.Delay = (float)this.delay;
        RenderType rt = (RenderType)renderType;

        tmh.FixedOnLandMark = fixedAnchor;
        // For example, scaleX 0 and scaleY 2 give a scale of (1, 2).
        tmh.Scale = new Vector2(scaleX == 0 ? 1 : (float)scaleX, scaleY == 0 ? 1 : (float)scaleY);
        tmh.Offset = new Vector3((float)offsetX, (float)offsetY, (float)(offsetZ));
        tmh.DisposeRes(this.texs);
        tmh.TweenName = this.tweenName;
        tmh.RenderType = rt;

        tmh.meshRenderer.sortingOrder = sortingOrder;
        // Runs after the helper settings, replacing textures and materials with this part's
        // assets.
        LoadAssets(rt);

        // A null value means LoadAssets returned early; the helper keeps its new settings, but
        // StartRender is not reached.
        if (this.materials == null)
        {
            Log.e("fill content failed for decorate part:" + setName);
            return;
        }

        // The helper shares this same array, so the texture assignments below also modify these
        // materials.
        tmh.mats = materials;

        switch (rt)
        {
            case RenderType.NONE:
                {
                    // Every non-Spine type removes the Spine component, which the SPINE branch
                    // re-adds when needed.
                    UnityEngine.Object.Destroy(tmh.SpineScript);
                    break;
                }
            case RenderType.SINGLE:
                {
                    UnityEngine.Object.Destroy(tmh.SpineScript);
                    tmh.mesh = GetMesh(meshOverlay);
                    for (int i = 0; i < tmh.mats.Length; i++)
                    {
                        // Guards against having more materials than textures.
                        if (i < textures.Length)
                        {
                            tmh.mats[i].mainTexture = textures[i];
                        }
                    }
                    break;
                }
            case RenderType.PREMADEMESH:
                {
                    UnityEngine.Object.Destroy(tmh.SpineScript);
                    tmh.mesh = GetMesh(meshOverlay);
                    // preMeshIndices is set only when GetMesh falls through to GetPreMadeMesh; a
                    // mesh found by name leaves it at its previous value.
                    tmh.indicesInLandmark = preMeshIndices;
                    for (int i = 0; i < tmh.mats.Length; i++)
                    {
                        if (i < textures.Length)
                        {
                            tmh.mats[i].mainTexture = textures[i];
                        }
                    }
                    break;
                }
            case RenderType.SEQUENCE:
                {
                    UnityEngine.Object.Destroy(tmh.SpineScript);
                    tmh.mesh = GetMesh(meshOverlay);
                    // Sequence parts take their frames from sequenceInfo instead of assigning
                    // textures here.
                    tmh.SequenceInfos = this.sequenceInfo;
                    break;
                }
            case RenderType.SPINE:
                {
                    if (tmh.SpineScript == null)
                    {
                        tmh.SpineScript = tmh.gameObject.AddComponent<Spine.Unity.SkeletonAnimation>();
                    }

                    // The skeleton path is built from spineName and spineData, not from the part
                    // name.
                    string path = C.GetDecorateSpineData(spineName, spineData);
                    var skeletonData = Resources.Load<Spine.Unity.SkeletonDataAsset>(path);

                    if (skeletonData == null)
                    {
                        Debug.LogError("can not find :" + path);
                        // A missing skeleton asset returns before StartRender, leaving the part
                        // unrendered.
                        return;
                    }

                    tmh.SpineScript.skeletonDataAsset = skeletonData;


                    // In spine-unity, SkeletonAnimation derives from SkeletonRenderer, so this
                    // finds the script on the same object.
                    Spine.Unity.SkeletonRenderer sr = tmh.GetComponent<Spine.Unity.SkeletonRenderer>();

                    if (sr != null && sr.skeletonDataAsset != null)
                    {
                        foreach (var atl in sr.skeletonDataAsset.atlasAssets)
                        {
                            if (atl != null)
                            {
                                // Clearing the atlases and skeleton data drops their cached state,
                                // so Initialize rebuilds them with the textures assigned here.
                                atl.Clear();
                                Material[] mats = atl.materials;
                                for (int i = 0; i < mats.Length; i++)
                                {
                                    if (i < textures.Length)
                                    {
                                        mats[i].mainTexture = textures[i];
                                    }
                                    else
                                    {
                                        // Logged once for each material that has no matching
                                        // texture.
                                        Log.e("mats and texs not equal");
                                    }
                                }
							
                            }
                        }
                        sr.skeletonDataAsset.Clear();
                    }

                    sr.Initialize(true);
                    if (spineAnimationName != null && spineAnimationName.Length == 2)
                    {
                        // The intro uses playOnce as its loop flag, and the follow-up uses its
                        // inverse.
                        tmh.SpineScript.state.SetAnimation(0, spineAnimationName[0], playOnce);
                        // This handler is added on every fill without removing earlier ones. It
                        // starts the follow-up only once, when the intro completes.
                        bool introDone = false;
                        tmh.SpineScript.state.Complete += delegate
                        {
                            if (!introDone)
                            {
                                introDone = true;
                                tmh.SpineScript.state.SetAnimation(0, spineAnimationName[1], !playOnce);
                            }
                        };
                    }
                    else
                    {
                        // The default animation loops unless playOnce is set.
                        tmh.SpineScript.state.SetAnimation(0, C.SPINE_ANIMATION_NAME, !playOnce);
                    }
                    // Derived from the width of the meshFilter's mesh; for example, a width of 100
                    // gives 0.8 / 100 = 0.008.
                    tmh.SpineScaleRatio = 0.8f / tmh.meshFilter.mesh.bounds.size.x;
                    break;
                }
            default:
                break;
        }
        tmh.StartRender();
        // After StartRender the object is left at zero scale, so it is invisible at this point.
        tmh.transform.localScale = Vector3.zero;
    }



    /// <summary>
    /// Returns the first overlay mesh whose name equals meshName; otherwise a new mesh is built on
    /// each call.
    /// </summary>
    Mesh GetMesh(TrackedMeshOverlay meshOverlay)
    {
        for (int i = 0; i < meshOverlay.meshes.Length; i++)
        {
            Mesh m = meshOverlay.meshes[i];
            if (m.name == this.meshName)
            {
                return m;
            }
        }
        return CalculatMesh();
    }

    Mesh CalculatMesh()
    {
        Mesh result = null;
        // PREMADEMESH builds the premade mesh only when preMeshId is 0 and returns null for any
        // other id. Other types get the grid for id 1 and the quad otherwise.
        if (this.renderType == (int)RenderType.PREMADEMESH)
        {
            if (preMeshId == 0)
            {
                result = GetPreMadeMesh(this.preMeshId);
            }
            return result;
        }
        else if (preMeshId == 1)
        {
            result = rainbowMesh();
        }
        else
        {
            // A 100 by 100 square centered on the origin, split into triangles 0-1-2 and 0-2-3,
            // with UVs covering the whole texture.
            Vector3[] vertices = new Vector3[] { new Vector3(-50, -50, 0), new Vector3(50, -50, 0), new Vector3(50, 50, 0), new Vector3(-50, 50, 0) };

            Vector2[] uvMap = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };

            int[] triangles = new int[] { 0, 1, 2, 0, 2, 3 };

            result = new Mesh();
            result.vertices = vertices;
            result.uv = uvMap;

            result.SetTriangles(triangles, 0);
        }
        return result;
    }

    Mesh GetPreMadeMesh(int id)
    {
        // Forty-eight entries, one for each vertex; entry k pairs vertex k with a landmark index.
        int[] landmarkIndices = new int[]
        {
            0,17,18,19,20,21,27,39,
            38,37,36,1,1,36,41,40,
            39,27,28,29,30,31,3,2,
            22,23,24,25,26,16,15,45,
            44,43,42,27,27,42,47,46,
            45,15,14,13,35,30,29,28
        };

        preMeshIndices = landmarkIndices;



        // Positions stay at zero here; only the UVs and the triangles are filled in.
        Vector3[] pos = new Vector3[48];

        Vector2[] uvs = new Vector2[48]{
		new Vector2(6f, 105f), 	new Vector2(61f, 43f), 	new Vector2(102f, 12f), 	new Vector2(150f, 2f), 	new Vector2(201f, 13f), 	new Vector2(249f, 36f), 	new Vector2(295f, 110f), 	new Vector2(212f, 126f),
		new Vector2(179f, 98f), 	new Vector2(140f, 92f), 	new Vector2(107f, 116f), 	new Vector2(3f, 179f), 	new Vector2(3f, 179f), 	new Vector2(107f, 116f), 	new Vector2(135f, 135f), 	new Vector2(175f, 132f), 	new Vector2(212f, 126f), 	new Vector2(295f, 110f), 
		new Vector2(293f, 160f), 	new Vector2(292f, 211f), 	new Vector2(291f, 261f), 	new Vector2(227f, 304f), 	new Vector2(23f, 332f), 	new Vector2(12f, 255f), 	new Vector2(340f, 33f), 	new Vector2(389f, 13f), 	
		new Vector2(440f, 6f), 	new Vector2(491f, 18f), 	new Vector2(524f, 54f), 	new Vector2(584f, 118f), 	new Vector2(580f, 194f), 	new Vector2(475f, 124f), 	new Vector2(441f, 105f), 	new Vector2(403f, 105f),
		new Vector2(369f, 135f), 	new Vector2(295f, 107f), 	new Vector2(295f, 107f), 	new Vector2(369f, 135f), new Vector2(405f,138f),		new Vector2(443f,139f),		new Vector2(475f,124f),	 	new Vector2(580f,194f), 	new Vector2(567f,269f),		new Vector2(552f,344f), 	new Vector2(342f,307f), 	new Vector2(291f,261f),
		new Vector2(292f,211f),		new Vector2(293f,160f)};

        // Forty triangles in four strips of twelve vertices each (0-11, 12-23, 24-35, 36-47), ten
        // triangles per strip.
        int[] tris = new int[]
        {
            0,1,11, 11,1,10, 10,1,2, 10,2,9, 2,3,9, 9,3,8, 8,3,4, 8,4,7, 7,4,5, 7,5,6,
            12,13,23, 23,13,22, 22,13,14, 22,14,21, 14,15,21, 21,15,20, 20,15,16, 20,16,19, 19,16,17, 19,17,18,
            24,25,35, 35,25,34, 34,25,26, 34,26,33, 26,27,33, 33,27,32, 32,27,28, 32,28,31, 31,28,29, 31,29,30,
            36,37,47, 47,37,46, 46,37,38, 46,38,45, 38,39,45, 45,39,44, 44,39,40, 44,40,43, 43,40,41, 43,41,42
        };

        float mirrorRatio = 0.8752137f;
        // Each UV is scaled by mirrorRatio, divided by 512 and flipped in y, so (6, 105) becomes
        // about (0.0103, 0.8205).
        for (int i = 0; i < uvs.Length; i++)
        {
            uvs[i] = uvs[i] * mirrorRatio;
            uvs[i] = new Vector2(uvs[i].x / 512f, 1f - uvs[i].y / 512);
        }



        Mesh mesh = new Mesh();
        mesh.vertices = pos;
        mesh.uv = uvs;

        mesh.SetTriangles(tris, 0);


        return mesh;
    }

    private Mesh rainbowMesh()
    {

        // Builds 11 by 101 = 1111 vertices and 10 × 100 × 2 = 2000 triangles over a 100 by 100
        // area with its corner at the origin.
        int hSeg = 10;
        int vSeg = 100;

        float width = 100f;
        float height = 100f;

        List<Vector3> pos = new List<Vector3>();
        List<int> tris = new List<int>();
        List<Vector2> uvs = new List<Vector2>();

        for (int i = 0; i <= vSeg; i++)
        {
            for (int j = 0; j <= hSeg; j++)
            {
                pos.Add(new Vector3(j * width / hSeg, i * height / vSeg, 0));
                uvs.Add(new Vector2((float)j / hSeg, (float)i / vSeg));

                if (i < vSeg && j < hSeg)
                {
                    // A vertex index is row × (hSeg + 1) + column; for i = 0 and j = 0 this adds
                    // the triangles (11, 1, 0) and (12, 1, 11).
                    tris.Add((i + 1) * (hSeg + 1) + j);
                    tris.Add(i * (hSeg + 1) + j + 1);
                    tris.Add(i * (hSeg + 1) + j);

                    tris.Add((i + 1) * (hSeg + 1) + j + 1);
                    tris.Add(i * (hSeg + 1) + j + 1);
                    tris.Add((i + 1) * (hSeg + 1) + j);
                }
            }
        }

        Mesh mesh = new Mesh();

        mesh.vertices = pos.ToArray();
        mesh.SetUVs(0, uvs);
        mesh.SetTriangles(tris.ToArray(), 0);

        return mesh;
    }
}
