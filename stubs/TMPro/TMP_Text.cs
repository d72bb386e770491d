// Stand-in of TextMesh Pro's TMP_Text (plain: the text is kept, nothing is drawn).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro;

public class TMP_Text : MaskableGraphic
{
    [SerializeField]
    protected string m_text = "";

    public virtual string text
    {
        get => m_text;
        set => m_text = value ?? "";
    }

    public void SetText(string text)
    {
        this.text = text;
    }
}
