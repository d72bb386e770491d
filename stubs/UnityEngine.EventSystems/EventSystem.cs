// Stand-in of Unity's EventSystem (plain: no input module): current, selection, RaycastAll over raycast-target graphics.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems;

public class EventSystem : UIBehaviour
{
    GameObject m_Selected;

    /// <summary>
    /// The system is found by a search on every call. Unity's current is a settable static that
    /// holds the most recently enabled system.
    /// </summary>
    public static EventSystem current
    {
        get
        {
            foreach (var system in FindObjectsOfType<EventSystem>())
            {
                if (system.enabled && system.gameObject.activeInHierarchy)
                {
                    return system;
                }
            }
            return null;
        }
    }

    public void SetSelectedGameObject(GameObject selected)
    {
        SetSelectedGameObject(selected, null);
    }

    /// <summary>
    /// Only the previous object's InputField is told here, which ends its edit. Unity sends
    /// deselect and select events to the handlers of both objects.
    /// </summary>
    public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
    {
        if (m_Selected == selected)
        {
            return;
        }
        var previous = m_Selected;
        m_Selected = selected;
        if (previous != null)
        {
            var field = previous.GetComponent<InputField>();
            if (field != null)
            {
                field.DeactivateInputField();
            }
        }
    }

    /// <summary>
    /// Hits are ordered by hierarchy position alone, with later siblings and deeper children first.
    /// Unity's raycast hits only graphics under a canvas that has a raycaster, and orders them by
    /// sorting layer, sorting order and depth.
    /// </summary>
    public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
    {
        raycastResults.Clear();
        var point = eventData.position;
        var hits = new List<(Graphic graphic, List<int> path)>();
        foreach (var graphic in FindObjectsOfType<Graphic>())
        {
            if (!graphic.enabled || !graphic.gameObject.activeInHierarchy || !graphic.raycastTarget)
            {
                continue;
            }
            if ((graphic.transform.rotation * Vector3.forward).z <= 0 || !Contains(graphic.rectTransform, point))
            {
                continue;
            }
            if (!PassesParents(graphic.transform, point))
            {
                continue;
            }
            hits.Add((graphic, HierarchyPath(graphic.transform)));
        }
        hits.Sort((a, b) => ComparePaths(b.path, a.path));
        foreach (var hit in hits)
        {
            raycastResults.Add(new RaycastResult { gameObject = hit.graphic.gameObject });
        }
    }

    static bool PassesParents(Transform t, Vector2 point)
    {
        for (; t != null; t = t.parent)
        {
            var mask = t.GetComponent<Mask>();
            if (mask != null && mask.enabled && !Contains(mask.rectTransform, point))
            {
                return false;
            }
        }
        return true;
    }

    static List<int> HierarchyPath(Transform t)
    {
        var path = new List<int>();
        for (; t.parent != null; t = t.parent)
        {
            var parent = t.parent;
            int i = 0;
            while (i < parent.childCount && parent.GetChild(i) != t)
            {
                i++;
            }
            path.Insert(0, i);
        }
        return path;
    }

    static int ComparePaths(List<int> a, List<int> b)
    {
        for (int i = 0; i < a.Count && i < b.Count; i++)
        {
            if (a[i] != b[i])
            {
                return a[i].CompareTo(b[i]);
            }
        }
        return a.Count.CompareTo(b.Count);
    }

    internal static Canvas RootCanvas(Transform t)
    {
        Canvas root = null;
        for (; t != null; t = t.parent)
        {
            var canvas = t.GetComponent<Canvas>();
            if (canvas != null)
            {
                root = canvas;
            }
        }
        return root;
    }

    // Screen points of the four world corners; a root canvas spans the screen from its bottom-left corner.
    internal static Vector2[] ScreenCorners(RectTransform rt)
    {
        var world = new Vector3[4];
        rt.GetWorldCorners(world);
        var origin = new Vector3(0, 0, 0);
        float sx = 1, sy = 1;
        var root = RootCanvas(rt);
        if (root != null)
        {
            var c = new Vector3[4];
            root.GetComponent<RectTransform>().GetWorldCorners(c);
            origin = c[0];
            if (c[2].x != c[0].x && c[2].y != c[0].y)
            {
                sx = Screen.width / (c[2].x - c[0].x);
                sy = Screen.height / (c[2].y - c[0].y);
            }
        }
        var result = new Vector2[4];
        for (int i = 0; i < 4; i++)
        {
            result[i] = new Vector2((world[i].x - origin.x) * sx, (world[i].y - origin.y) * sy);
        }
        return result;
    }

    internal static bool Contains(RectTransform rt, Vector2 p)
    {
        var q = ScreenCorners(rt);
        bool pos = false, neg = false;
        for (int i = 0; i < 4; i++)
        {
            Vector2 a = q[i], b = q[(i + 1) % 4];
            float cross = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
            pos |= cross > 0;
            neg |= cross < 0;
        }
        return pos != neg;
    }
}
