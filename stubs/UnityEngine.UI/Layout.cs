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

    public Vector2 spacing
    {
        get => m_Spacing;
        set => m_Spacing = value;
    }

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

public class ScrollRect : UIBehaviour
{
    [SerializeField]
    RectTransform m_Content;
    [SerializeField]
    RectTransform m_Viewport;
    [SerializeField]
    bool m_Horizontal = true;
    [SerializeField]
    bool m_Vertical = true;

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

    public bool horizontal
    {
        get => m_Horizontal;
        set => m_Horizontal = value;
    }

    public bool vertical
    {
        get => m_Vertical;
        set => m_Vertical = value;
    }

    RectTransform viewRect => m_Viewport != null ? m_Viewport : GetComponent<RectTransform>();

    public float horizontalNormalizedPosition
    {
        get => GetNormalizedPosition(0);
        set => SetNormalizedPosition(value, 0);
    }

    public float verticalNormalizedPosition
    {
        get => GetNormalizedPosition(1);
        set => SetNormalizedPosition(value, 1);
    }

    // World-space min and size of the content and the view along an axis (0 = x, 1 = y).
    void Bounds(int axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize)
    {
        var c = new Vector3[4];
        var v = new Vector3[4];
        m_Content.GetWorldCorners(c);
        viewRect.GetWorldCorners(v);
        contentMin = axis == 0 ? c[0].x : c[0].y;
        contentSize = (axis == 0 ? c[2].x : c[2].y) - contentMin;
        viewMin = axis == 0 ? v[0].x : v[0].y;
        viewSize = (axis == 0 ? v[2].x : v[2].y) - viewMin;
    }

    float GetNormalizedPosition(int axis)
    {
        if (m_Content == null)
        {
            return 0;
        }
        Bounds(axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize);
        if (contentSize <= viewSize)
        {
            return viewMin > contentMin ? 1 : 0;
        }
        return (viewMin - contentMin) / (contentSize - viewSize);
    }

    void SetNormalizedPosition(float value, int axis)
    {
        if (m_Content == null)
        {
            return;
        }
        Bounds(axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize);
        float offset = viewMin - value * (contentSize - viewSize) - contentMin;
        if (offset == 0)
        {
            return;
        }
        var scale = m_Content.parent != null ? m_Content.parent.lossyScale : new Vector3(1, 1, 1);
        var position = m_Content.anchoredPosition;
        if (axis == 0)
        {
            position.x += scale.x != 0 ? offset / scale.x : offset;
        }
        else
        {
            position.y += scale.y != 0 ? offset / scale.y : offset;
        }
        m_Content.anchoredPosition = position;
    }
}
