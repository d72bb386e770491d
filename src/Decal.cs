/*
 * A sticker graphic that draws its texture, or a white one if none is set, and matches a
 * BoxCollider to its rect every frame. Initialize parses the JSON into decalInfo and gives the
 * decal its own material copy with either a chroma-key shader or an unlit one. A pointer down
 * selects the decal through ControlPanel.Instance. ControlPanel then calls OnSelected and
 * OnLostSelect, which switch raycasting off while the decal is selected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using LitJson;
using DG.Tweening;
[ExecuteInEditMode]
public class Decal : MaskableGraphic,IPointerDownHandler, IPointerUpHandler
{
    protected string json;
    protected bool isInitialized;

    public System.Action OnDoubleClickDecal;

    private bool _isSelected;

    protected override void Start()
    {
        myCollider = this.GetComponent<BoxCollider>();
    }

    protected virtual void Update()
    {
        myCollider.size = new Vector3(width, height);
        // A selected decal stops catching raycasts, so touches on it reach the control frame and
        // the global gestures instead.
        this.raycastTarget = !_isSelected;
        this.SetMaterialDirty();
    }


    protected RectTransform rectTran;
    public RectTransform RectTran
    {
        get
        {
            if (rectTran == null)
            {
                rectTran = this.GetComponent<RectTransform>();
            }
            return rectTran;
        }
    }
    [SerializeField]
    protected Texture m_Texture;

    public override Texture mainTexture
    {
        get
        {
            return m_Texture == null ? s_WhiteTexture : m_Texture;
        }
    }

    public float width
    {
        get
        {
            return RectTran.rect.width;
        }
    }

    public float height
    {
        get
        {
            return RectTran.rect.height;
        }
    }

    protected BoxCollider myCollider;

    [SerializeField]
    public DecalInfo decalInfo;

    [SerializeField]
    protected Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

    public float HWRatio
    {
        get
        {
            return this.height / this.width;
        }
    }

    public virtual void Initialize(string jsonInfo)
    {

        myCollider = GetComponent<BoxCollider>();

        json = jsonInfo;
        if (jsonInfo != null)
        {
            decalInfo = JsonMapper.ToObject<DecalInfo>(jsonInfo);
        }

        // Each decal instantiates its own material and shader, which OnDestroy frees; the material
        // takes mainTexture as it stands at this moment.
        material = GameObject.Instantiate(Resources.Load<Material>("DecalMat"));
        if (material)
        {
            material.mainTexture = this.mainTexture;
            if (decalInfo.chroma_enable)
            {
                material.shader = GameObject.Instantiate(Resources.Load<Shader>("Shaders/ChromaKeyDecal"));
                Color key = ParseColor(decalInfo.alpha_color);
                material.SetColor("_KeyColor",key);

            }
            else
            {
                material.shader = GameObject.Instantiate(Resources.Load<Shader>("Shaders/UnlitDecal"));
            }
        }
        SetMaterialDirty();
        isInitialized = true;
    }

    /// <summary>
    /// Expects six hex digits at the start in RRGGBB order and gives full alpha: "FF8000" gives (1,
    /// 0.502, 0). A shorter string makes Substring throw, and a leading # makes Convert throw.
    /// </summary>
    public static Color ParseColor(string colorStr)
    {
        float r = Convert.ToInt32(colorStr.Substring(0, 2), 16) / 255f;
        float g = Convert.ToInt32(colorStr.Substring(2, 2), 16) / 255f;
        float b = Convert.ToInt32(colorStr.Substring(4, 2), 16) / 255f;
        return new Color(r, g, b);
    }

    public virtual void Initialize()
    {
        Initialize(null);
    }

    /// <summary>
    /// Drops the whole request, not just one axis, when either side is under the threshold.
    /// </summary>
    public void SetSize(float width, float height,float threshold = 0)
    {
        if (width < threshold || height < threshold) return;
        RectTran.sizeDelta = new Vector2(width, height);
    }

    public void SetTexture(Texture2D tex)
    {
        this.m_Texture = tex;
    }

    public void Select()
    {

    }

    public virtual void OnSelected()
    {
        _isSelected = true;
    }

    public virtual void OnLostSelect()
    {
        _isSelected = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Log.d("Clicked:"+Input.touchCount);
        // Relies on ControlPanel.Start having set the static Instance.
        ControlPanel.Instance.SelectOne(this);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Log.d("key up:" + Input.touchCount);
    }


    protected override void OnDestroy()
    {
        // The material and its shader are this decal's own copies (see Initialize).
        if (isInitialized)
        {
            Destroy(material.shader);
            Destroy(material);
        }
        material = null;
        base.OnDestroy();
    }

    /// <summary>
    /// ControlPanel's mirror buttons call this with 180° turns.
    /// </summary>
    public virtual void Rotate(Vector3 axis, float angle, Space space)
    {
        transform.Rotate(axis, angle, space);
    }
}
