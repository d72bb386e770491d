// Stand-in of Unity's Graphic and MaskableGraphic (plain: nothing is drawn; colour, material, texture and raycast state).
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public abstract class Graphic : UIBehaviour
{
    static Material s_DefaultGraphicMaterial;

    [SerializeField]
    Material m_Material;
    [SerializeField]
    Color m_Color = Color.white;
    [SerializeField]
    bool m_RaycastTarget = true;
    RectTransform m_RectTransform;

    protected static Texture2D s_WhiteTexture => Texture2D.whiteTexture;

    public static Material defaultGraphicMaterial
    {
        get
        {
            if (s_DefaultGraphicMaterial == null)
            {
                s_DefaultGraphicMaterial = new Material(Shader.Find("UI/Default"));
                s_DefaultGraphicMaterial.name = "Default UI Material";
            }
            return s_DefaultGraphicMaterial;
        }
    }

    public virtual Material defaultMaterial => defaultGraphicMaterial;

    public virtual Color color
    {
        get => m_Color;
        set
        {
            if (m_Color != value)
            {
                m_Color = value;
                SetVerticesDirty();
            }
        }
    }

    public virtual bool raycastTarget
    {
        get => m_RaycastTarget;
        set => m_RaycastTarget = value;
    }

    public virtual Material material
    {
        get => m_Material != null ? m_Material : defaultMaterial;
        set
        {
            if (m_Material != value)
            {
                m_Material = value;
                SetMaterialDirty();
            }
        }
    }

    public virtual Texture mainTexture => s_WhiteTexture;

    public RectTransform rectTransform
    {
        get
        {
            if (m_RectTransform == null)
            {
                m_RectTransform = GetComponent<RectTransform>();
                if (m_RectTransform == null)
                {
                    m_RectTransform = gameObject.AddComponent<RectTransform>();
                }
            }
            return m_RectTransform;
        }
    }

    public Canvas canvas
    {
        get
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.GetComponent<Canvas>();
                if (found != null && found.enabled)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public virtual void SetAllDirty()
    {
        SetVerticesDirty();
        SetMaterialDirty();
    }

    public virtual void SetVerticesDirty()
    {
    }

    public virtual void SetMaterialDirty()
    {
    }

    // The quad of the rect, corners from bottom-left clockwise, as Unity's legacy mesh generation gives it.
    protected virtual void OnPopulateMesh(Mesh m)
    {
        var r = rectTransform.rect;
        m.vertices = new[]
        {
            new Vector3(r.x, r.y), new Vector3(r.x, r.y + r.height),
            new Vector3(r.x + r.width, r.y + r.height), new Vector3(r.x + r.width, r.y)
        };
        m.uv = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
        m.SetTriangles(new[] { 0, 1, 2, 2, 3, 0 }, 0);
    }
}

public abstract class MaskableGraphic : Graphic
{
}
