// Stand-in of Unity's RectTransform: anchors, pivot, sizeDelta, anchoredPosition, offsets and rect kept in Unity's relations; a root Canvas spans the Screen.
namespace UnityEngine
{
    /// <summary>
    /// Keeps Unity's relations between anchors, pivot, sizeDelta, anchoredPosition, offsets, rect
    /// and localPosition. A root object holding a Canvas is driven to the full Screen: sizeDelta
    /// reads as the screen size and anchoredPosition as the screen size times the pivot. No canvas
    /// scale is applied, and the render mode is not checked, whereas Unity leaves a world-space
    /// canvas at its own size.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchoredPosition, m_SizeDelta = new Vector2(100f, 100f);

        bool Driven => m_Parent is null && m_GameObject is not null && m_GameObject.GetComponent<Canvas>() is not null;

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return Driven ? new Vector2(Screen.width, Screen.height) : m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return Driven ? new Vector2(Screen.width * m_Pivot.x, Screen.height * m_Pivot.y) : m_AnchoredPosition; }
            set { m_AnchoredPosition = value; }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, m_Pivot); }
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, m_Pivot);
            }
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect();
                Vector2 sd = sizeDelta;
                float w = pr.width * (m_AnchorMax.x - m_AnchorMin.x) + sd.x;
                float h = pr.height * (m_AnchorMax.y - m_AnchorMin.y) + sd.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }

        Rect ParentRect()
        {
            return m_Parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);
        }

        Vector2 ReferencePoint()
        {
            Rect pr = ParentRect();
            return new Vector2(pr.x + pr.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
                pr.y + pr.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 p = anchoredPosition + ReferencePoint();
            return new Vector3(p.x, p.y, m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            m_AnchoredPosition = new Vector2(value.x, value.y) - ReferencePoint();
            m_LocalPosition.z = value.z;
        }

        internal override void CopyFrom(Transform source)
        {
            base.CopyFrom(source);
            if (source is RectTransform r)
            {
                m_AnchorMin = r.m_AnchorMin;
                m_AnchorMax = r.m_AnchorMax;
                m_Pivot = r.m_Pivot;
                m_AnchoredPosition = r.m_AnchoredPosition;
                m_SizeDelta = r.m_SizeDelta;
            }
        }
    }
}
