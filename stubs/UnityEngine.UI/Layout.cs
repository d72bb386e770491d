// Stand-in of Unity's Mask, GridLayoutGroup and ScrollRect (plain: a mask clips raycasts; the grid lays out its children each frame).
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public class Mask : UIBehaviour
{
    RectTransform m_RectTransform;

    public RectTransform rectTransform
    {
        get
        {
            if (m_RectTransform == null)
            {
                m_RectTransform = GetComponent<RectTransform>();
            }
            return m_RectTransform;
        }
    }
}

// Upper-left start, horizontal axis, flexible column count, no padding: Unity's defaults.
public class GridLayoutGroup : UIBehaviour
{
    [SerializeField]
    Vector2 m_CellSize = new Vector2(100, 100);
    [SerializeField]
    Vector2 m_Spacing = new Vector2(0, 0);

    static GridLayoutGroup()
    {
        StandIn.Ticked += () =>
        {
            foreach (var grid in FindObjectsOfType<GridLayoutGroup>())
            {
                if (grid.enabled && grid.gameObject.activeInHierarchy)
                {
                    grid.SetLayout();
                }
            }
        };
    }

    public Vector2 cellSize
    {
        get => m_CellSize;
        set => m_CellSize = value;
    }

    /// <summary>
    /// The spacing is read-only here, while Unity's spacing can also be set.
    /// </summary>
    public Vector2 spacing => m_Spacing;

    void SetLayout()
    {
        var rt = GetComponent<RectTransform>();
        if (rt == null)
        {
            return;
        }
        float stepX = m_CellSize.x + m_Spacing.x, stepY = m_CellSize.y + m_Spacing.y;
        int columns = stepX > 0 ? System.Math.Max(1, (int)((rt.rect.width + m_Spacing.x + 0.001f) / stepX)) : 1;
        int index = 0;
        for (int i = 0; i < rt.childCount; i++)
        {
            var child = rt.GetChild(i) as RectTransform;
            if (child == null || !child.gameObject.activeSelf)
            {
                continue;
            }
            int col = index % columns, row = index / columns;
            index++;
            child.anchorMin = new Vector2(0, 1);
            child.anchorMax = new Vector2(0, 1);
            child.sizeDelta = m_CellSize;
            child.anchoredPosition = new Vector2(col * stepX + m_CellSize.x * child.pivot.x,
                -(row * stepY + m_CellSize.y * (1 - child.pivot.y)));
        }
    }
}

/// <summary>
/// Only the content and viewport are held, and dragging moves nothing. Unity's ScrollRect scrolls
/// its content on drag.
/// </summary>
public class ScrollRect : UIBehaviour
{
    [SerializeField]
    RectTransform m_Content;
    [SerializeField]
    RectTransform m_Viewport;

    public RectTransform content
    {
        get => m_Content;
        set => m_Content = value;
    }

    public RectTransform viewport
    {
        get => m_Viewport;
        set => m_Viewport = value;
    }
}
