// Stand-in of Unity's Image, RawImage and Text (plain: nothing is drawn; fill and texture are kept).
using System;

namespace UnityEngine.UI;

public class Image : MaskableGraphic
{
    [SerializeField]
    float m_FillAmount = 1f;

    public Sprite sprite
    {
        // The sprite is thrown away and can't be read. Unity's Image keeps it for drawing and
        // sizing.
        set { }
    }

    public float fillAmount
    {
        get => m_FillAmount;
        set => m_FillAmount = Math.Clamp(value, 0f, 1f);
    }
}

public class RawImage : MaskableGraphic
{
    [SerializeField]
    Texture m_Texture;

    public Texture texture
    {
        get => m_Texture;
        set => m_Texture = value;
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
}
