using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Screen locking through the EventSystem, and a test for a UI graphic under the pointer.
/// </summary>
public static class UGUIUtils
{
    // The EventSystem switched off by LockScreen, so UnlockScreen can switch it on again.
    private static EventSystem m_LockedEventSystem;

    public static void LockScreen()
    {
        EventSystem eventSystem = EventSystem.current;
        if (eventSystem != null)
        {
            m_LockedEventSystem = eventSystem;
            eventSystem.enabled = false;
        }
    }

    public static void UnlockScreen()
    {
        if (m_LockedEventSystem != null)
        {
            m_LockedEventSystem.enabled = true;
        }
        m_LockedEventSystem = null;
    }

    public static bool CheckMouseOnUGUI()
    {
        EventSystem eventSystem = EventSystem.current;
        if (eventSystem == null)
        {
            return false;
        }
        PointerEventData eventData = new PointerEventData(eventSystem);
        eventData.position = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
        List<RaycastResult> results = new List<RaycastResult>();
        eventSystem.RaycastAll(eventData, results);
        return results.Count > 0;
    }
}
