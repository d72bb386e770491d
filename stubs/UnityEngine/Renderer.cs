// Stand-in of Unity's Renderer (plain: holds materials, nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds materials only and draws nothing.
    /// </summary>
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        readonly HashSet<Material> m_Instances = new HashSet<Material>();

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        public Material material
        {
            get
            {
                Instance(0);
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                m_Instances.Add(value);
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])value.Clone(); }
        }

        void Instance(int i)
        {
            Material m = i < m_Materials.Length ? m_Materials[i] : null;
            if (m != null && !m_Instances.Contains(m))
            {
                m = new Material(m) { name = m.name + " (Instance)" };
                m_Instances.Add(m);
                m_Materials[i] = m;
            }
        }

        /// <summary>
        /// Unlike Unity, which stores and returns the sorting order and sorting layer, these
        /// setters discard the value.
        /// </summary>
        public int sortingOrder { set { } }

        public string sortingLayerName { set { } }
    }
}
