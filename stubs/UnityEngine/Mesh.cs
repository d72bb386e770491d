// Stand-in of Unity's Mesh (plain: vertex data in memory, nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        int[] m_Triangles = new int[0];

        public Mesh() { }

        public Vector3[] vertices
        {
            set { m_Vertices = (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_Uv.Clone(); }
            set { m_Uv = (Vector2[])value.Clone(); }
        }

        public void SetVertices(List<Vector3> inVertices) { m_Vertices = inVertices.ToArray(); }

        /// <summary>
        /// Channels other than 0 are dropped here, while Unity keeps them.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs)
        {
            if (channel == 0)
            {
                m_Uv = uvs.ToArray();
            }
        }

        /// <summary>
        /// The submesh argument is ignored here, while Unity stores triangles per submesh.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh) { m_Triangles = (int[])triangles.Clone(); }

        public Bounds bounds
        {
            get
            {
                if (m_Vertices.Length == 0)
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                Vector3 min = m_Vertices[0], max = m_Vertices[0];
                foreach (Vector3 v in m_Vertices)
                {
                    min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                    max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }
}
