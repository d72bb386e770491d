using System.Collections.Generic;
using UnityEngine;

namespace PrincessMirror
{
    // Holds the tracked meshes of the current filter as children, made as they are needed.
    public class TrackedMeshOverlay : MonoBehaviour
    {
        // Premade meshes, picked by a DecoratePart's meshName.
        public Mesh[] meshes = new Mesh[0];

        private List<TrackedMesh> m_TrackedMeshes = new List<TrackedMesh>();

        public List<TrackedMesh> TrackedMeshes
        {
            get { return m_TrackedMeshes; }
        }

        // One tracked mesh per part; those beyond the parts are hidden.
        public void Fill(DecoratePart[] parts)
        {
            for (int i = 0; i < parts.Length; i++)
            {
                if (i == m_TrackedMeshes.Count)
                {
                    GameObject obj = new GameObject("TrackedMesh" + i, typeof(TrackedMesh));
                    obj.transform.SetParent(transform, false);
                    m_TrackedMeshes.Add(obj.GetComponent<TrackedMesh>());
                }
                m_TrackedMeshes[i].gameObject.SetActive(true);
                parts[i].FillContentTo(m_TrackedMeshes[i], this);
            }
            for (int i = parts.Length; i < m_TrackedMeshes.Count; i++)
            {
                m_TrackedMeshes[i].gameObject.SetActive(false);
            }
        }
    }
}
