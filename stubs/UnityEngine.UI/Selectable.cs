// Stand-in of Unity's Selectable and Button (plain: a click is onClick.Invoke()).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public enum Transition
    {
        None
    }

    [SerializeField]
    bool m_Interactable = true;

    public bool interactable
    {
        get => m_Interactable;
        set => m_Interactable = value;
    }

    public Transition transition
    {
        set { }
    }

    /// <summary>
    /// This is empty here. In Unity, a pointer down on an interactable selectable can select it in
    /// the EventSystem.
    /// </summary>
    public virtual void OnPointerDown(PointerEventData eventData)
    {
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
    }
}

public class Button : Selectable
{
    [Serializable]
    public class ButtonClickedEvent : UnityEvent
    {
    }

    [SerializeField]
    ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

    public ButtonClickedEvent onClick => m_OnClick;
}
