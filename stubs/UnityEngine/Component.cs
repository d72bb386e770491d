// Stand-in of Unity's Component and Behaviour (plain: a component lives on one GameObject; enabled drives OnEnable/OnDisable).
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public Component()
        {
            m_GameObject = GameObject.s_Constructing;
        }

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject?.m_Transform;

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_GameObject.GetComponentsInChildren<T>();
        }

        internal virtual void Kill()
        {
            m_Destroyed = true;
        }

        internal void DestroyComponent()
        {
            (this as MonoBehaviour)?.Sleep();
            Kill();
            m_GameObject?.m_Components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    (this as MonoBehaviour)?.EnabledChanged();
                }
            }
        }
    }
}
