// Stand-in of Unity's InputField (plain: no keyboard; a click focuses it, deselecting or DeactivateInputField ends the edit).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public class InputField : Selectable
{
    [Serializable]
    public class SubmitEvent : UnityEvent<string>
    {
    }

    [SerializeField]
    Text m_TextComponent;
    [SerializeField]
    string m_Text = "";
    [SerializeField]
    SubmitEvent m_OnEndEdit = new SubmitEvent();
    bool m_Focused;

    public Text textComponent => m_TextComponent;

    /// <summary>
    /// The text is write-only here. Unity's text property can also be read, and setting it updates
    /// the displayed Text.
    /// </summary>
    public string text
    {
        set => m_Text = value ?? "";
    }

    public SubmitEvent onEndEdit => m_OnEndEdit;

    public bool isFocused => m_Focused;

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        ActivateInputField();
    }

    public void ActivateInputField()
    {
        if (enabled && gameObject.activeInHierarchy && interactable && m_TextComponent != null)
        {
            m_Focused = true;
        }
    }

    public void DeactivateInputField()
    {
        if (m_Focused)
        {
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }
    }
}
