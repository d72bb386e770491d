// Stand-in of Unity's GameObject: components, hierarchy activation (Awake/OnEnable/OnDisable), Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_Live = new List<GameObject>();
        internal static int s_PrefabMode;
        internal static GameObject s_Constructing;

        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true, m_Prefab;
        internal SceneData m_Scene;

        public GameObject(string name)
        {
            m_Name = name;
            m_Prefab = s_PrefabMode > 0;
            m_Transform = (Transform)Attach(typeof(Transform));
            if (!m_Prefab)
            {
                m_Scene = SceneManager.SceneForNew();
                s_Live.Add(this);
            }
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform => m_Transform;

        public GameObject gameObject => this;

        public bool activeSelf => m_ActiveSelf;

        /// <summary>
        /// A destroyed object reports false here, where Unity throws MissingReferenceException.
        /// </summary>
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t is not null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return !m_Destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was && !now)
            {
                Deactivate(this);
            }
            else if (now && !was)
            {
                Activate(this);
            }
        }

        internal static void Activate(GameObject go)
        {
            if (go.m_Prefab)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed && go.activeInHierarchy)
                {
                    mb.Wake();
                }
            }
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
            {
                if (t.m_GameObject.m_ActiveSelf && go.activeInHierarchy)
                {
                    Activate(t.m_GameObject);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                (c as MonoBehaviour)?.Sleep();
            }
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
            {
                if (t.m_GameObject.m_ActiveSelf)
                {
                    Deactivate(t.m_GameObject);
                }
            }
        }

        internal void DestroyTree()
        {
            if (activeInHierarchy)
            {
                Deactivate(this);
            }
            Kill(this);
            m_Transform.Unlink();
        }

        static void Kill(GameObject go)
        {
            s_Live.Remove(go);
            foreach (Component c in go.m_Components.ToArray())
            {
                c.Kill();
            }
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
            {
                Kill(t.m_GameObject);
            }
            go.m_Destroyed = true;
        }

        internal Component Attach(Type type)
        {
            GameObject prev = s_Constructing;
            s_Constructing = this;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            finally
            {
                s_Constructing = prev;
            }
            c.m_GameObject = this;
            m_Components.Add(c);
            return c;
        }

        internal void SwapToRectTransform()
        {
            Transform old = m_Transform;
            if (old is RectTransform)
            {
                return;
            }
            var rt = (RectTransform)Attach(typeof(RectTransform));
            m_Components.RemoveAt(m_Components.Count - 1);
            m_Components[0] = rt;
            m_Transform = rt;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.localPosition = old.m_LocalPosition;
            old.m_Destroyed = true;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                SwapToRectTransform();
                return m_Transform;
            }
            AddRequired(componentType);
            Component c = Attach(componentType);
            if (c is MonoBehaviour mb && !m_Prefab && activeInHierarchy)
            {
                mb.Wake();
            }
            return c;
        }

        internal void AddRequired(Type type)
        {
            for (Type k = type; k != null; k = k.BaseType)
            {
                if (k == typeof(Canvas) || k.Namespace == "UnityEngine.UI" || k.Namespace == "TMPro")
                {
                    SwapToRectTransform();
                }
                foreach (RequireComponent r in k.GetCustomAttributes(typeof(RequireComponent), false))
                {
                    foreach (Type req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    {
                        if (req != null && GetComponent(req) is null)
                        {
                            AddComponent(req);
                        }
                    }
                }
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T x)
                {
                    return x;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            Collect(list);
            return list.ToArray();
        }

        void Collect<T>(List<T> list)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in m_Components)
            {
                if (c is T x)
                {
                    list.Add(x);
                }
            }
            foreach (Transform t in m_Transform.m_Children)
            {
                t.m_GameObject.Collect(list);
            }
        }

        /// <summary>
        /// When no component has the method, nothing happens here, whereas Unity by default logs an
        /// error for the missing receiver.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && MonoBehaviour.FindMethod(mb.GetType(), methodName) is MethodInfo m)
                {
                    mb.Call(m);
                }
            }
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject go in s_Live)
            {
                Transform t = go.m_Transform, top = t;
                int i = parts.Length - 1;
                for (; i >= 0 && t is not null && t.m_GameObject.m_Name == parts[i]; i--)
                {
                    top = t;
                    t = t.m_Parent;
                }
                // As in Unity, a path needs only its first object active; below it, it is followed as Transform.Find does.
                if (i < 0 && top.m_GameObject.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
