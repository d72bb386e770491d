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
        set => m_Color = value;
    }

    public virtual bool raycastTarget
    {
        get => m_RaycastTarget;
        set => m_RaycastTarget = value;
    }

    public virtual Material material
    {
        get => m_Material != null ? m_Material : defaultMaterial;
        set => m_Material = value;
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

    /// <summary>
    /// This is empty here. In Unity, this and SetMaterialDirty queue the graphic for a canvas
    /// rebuild, so in this stub OnPopulateMesh is never called.
    /// </summary>
    public virtual void SetVerticesDirty()
    {
    }

    public virtual void SetMaterialDirty()
    {
    }

    protected virtual void OnPopulateMesh(Mesh m)
    {
    }
}

public abstract class MaskableGraphic : Graphic
{
}
