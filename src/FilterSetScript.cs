/*
 * Sizes one page of filter icons. Each frame it matches the page size to the target rect and
 * recomputes square grid cells so that FilterCount cells fit across the width.
 */
using UnityEngine;
using UnityEngine.UI;

public class FilterSetScript : UGUIBehaviour
{
    public static int FilterCount = 5;
    public FilterIconScript[] Items;

    private GridLayoutGroup m_GridGroup;

    private GridLayoutGroup gridGroup
    {
        get
        {
            if (m_GridGroup == null)
            {
                m_GridGroup = GetComponent<GridLayoutGroup>();
            }
            return m_GridGroup;
        }
    }

    public Vector2 space
    {
        get { return gridGroup.spacing; }
    }

    public Vector2 ReLayout()
    {
        float totalWidth = rectTransform.sizeDelta.x;
        // With width 500 and horizontal spacing 10, cellWidth is 100 and each square cell is 90 on
        // a side.
        float cellWidth = totalWidth / FilterCount;
        float cellHeight = cellWidth - space.x;
        Vector2 cellSize = new Vector2(cellHeight, cellHeight);
        gridGroup.cellSize = cellSize;
        return cellSize;
    }

    private RectTransform m_Target;

    public void SetTarget(RectTransform target)
    {
        m_Target = target;
    }

    void Update()
    {
        // SetTarget must run before the first Update, since m_Target is read every frame.
        rectTransform.sizeDelta = m_Target.rect.size;
        ReLayout();
    }
}
