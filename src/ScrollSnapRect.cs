using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Pages side by side in a ScrollRect's content, one shown at a time.
public class ScrollSnapRect : MonoBehaviour
{
    private List<RectTransform> m_Pages = new List<RectTransform>();

    public ScrollRect TargetScroll
    {
        get { return GetComponent<ScrollRect>(); }
    }

    public void Init()
    {
        m_Pages.Clear();
        foreach (Transform child in TargetScroll.content)
        {
            m_Pages.Add((RectTransform)child);
        }
    }

    // Shifts the content by the page's x in it, so the page shows where a page at x 0 would.
    public void SetCurrentPage(int page)
    {
        RectTransform content = TargetScroll.content;
        content.anchoredPosition = new Vector2(-m_Pages[page].anchoredPosition.x, content.anchoredPosition.y);
    }
}
