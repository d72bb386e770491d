// Stand-in of Unity's Selectable and Button (plain: a click is onClick.Invoke()).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public enum Transition
    {
        None,
        ColorTint,
        SpriteSwap,
        Animation
    }

    [SerializeField]
    bool m_Interactable = true;
    [SerializeField]
    Transition m_Transition = Transition.ColorTint;

    public bool interactable
    {
        get => m_Interactable;
        set => m_Interactable = value;
    }

    public Transition transition
    {
        get => m_Transition;
        set => m_Transition = value;
    }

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

    public ButtonClickedEvent onClick
    {
        get => m_OnClick;
        set => m_OnClick = value;
    }
}
