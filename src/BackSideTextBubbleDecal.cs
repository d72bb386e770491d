/*
 * Forwards pointer down and up events on its object to the OnPointDown and OnPointUp callbacks; if
 * a callback is unset, that event does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class BackSideTextBubbleDecal : MonoBehaviour, IPointerDownHandler,IPointerUpHandler
{
    public Action<PointerEventData> OnPointDown;
    public Action<PointerEventData> OnPointUp;
    public void OnPointerDown(PointerEventData eventData)
    {
        if(OnPointDown != null)
        {
            OnPointDown(eventData);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (OnPointUp != null)
        {
            OnPointUp(eventData);
        }
    }
}
