// Stand-in of Unity's Image, RawImage and Text (plain: nothing is drawn; sprite, fill, texture and text are kept).
using System;

namespace UnityEngine.UI;

public class Image : MaskableGraphic
{
    [SerializeField]
    Sprite m_Sprite;
    [SerializeField]
    float m_FillAmount = 1f;

    public Sprite sprite
    {
        get => m_Sprite;
        set
        {
            if (m_Sprite != value)
            {
                m_Sprite = value;
                SetAllDirty();
            }
        }
    }

    public float fillAmount
    {
        get => m_FillAmount;
        set
        {
            m_FillAmount = Math.Clamp(value, 0f, 1f);
            SetVerticesDirty();
        }
    }
}

public class RawImage : MaskableGraphic
{
    [SerializeField]
    Texture m_Texture;
    [SerializeField]
    Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

    public Texture texture
    {
        get => m_Texture;
        set
        {
            if (m_Texture != value)
            {
                m_Texture = value;
                SetMaterialDirty();
            }
        }
    }

    public Rect uvRect
    {
        get => m_UVRect;
        set
        {
            m_UVRect = value;
            SetVerticesDirty();
        }
    }

    public override Texture mainTexture
    {
        get
        {
            if (m_Texture != null)
            {
                return m_Texture;
            }
            return material != null && material.mainTexture != null ? material.mainTexture : s_WhiteTexture;
        }
    }
}

public class Text : MaskableGraphic
{
    [SerializeField]
    string m_Text = "";

    public virtual string text
    {
        get => m_Text;
        set
        {
            m_Text = value ?? "";
            SetVerticesDirty();
        }
    }
}
