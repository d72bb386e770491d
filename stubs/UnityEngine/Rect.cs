// Stand-in of Unity's Rect (a plain struct: position and size).
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Rect, width and height are read-only here, and xMin/xMax and yMin/yMax come
    /// out ordered even for a negative size.
    /// </summary>
    public struct Rect
    {
        float m_X, m_Y, m_Width, m_Height;

        public Rect(float x, float y, float width, float height) { m_X = x; m_Y = y; m_Width = width; m_Height = height; }

        public float x { get { return m_X; } set { m_X = value; } }
        public float y { get { return m_Y; } set { m_Y = value; } }
        public float width { get { return m_Width; } }
        public float height { get { return m_Height; } }
        public Vector2 size { get { return new Vector2(m_Width, m_Height); } }
        public float xMin { get { return System.Math.Min(m_X, m_X + m_Width); } }
        public float xMax { get { return System.Math.Max(m_X, m_X + m_Width); } }
        public float yMin { get { return System.Math.Min(m_Y, m_Y + m_Height); } }
        public float yMax { get { return System.Math.Max(m_Y, m_Y + m_Height); } }

        public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }

        public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_X, m_Y, m_Width, m_Height); }
    }
}
