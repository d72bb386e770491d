// Stand-in of Unity's Object: name (a destroyed object's throws MissingReferenceException), fake null, Instantiate (deep copy of a GameObject tree), Destroy, DontDestroyOnLoad, FindObjectOfType(s).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Object
    {
        internal string m_Name = "";
        internal bool m_Destroyed;

        public string name
        {
            get
            {
                if (m_Destroyed)
                {
                    throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
                }
                return this is Component c && c.m_GameObject is not null ? c.m_GameObject.m_Name : m_Name;
            }
            set
            {
                if (this is Component c && c.m_GameObject is not null)
                {
                    c.m_GameObject.m_Name = value;
                }
                else
                {
                    m_Name = value;
                }
            }
        }

        static bool Dead(Object o)
        {
            return o is null || o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool da = Dead(a), db = Dead(b);
            return da || db ? da && db : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !Dead(o);
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (!Dead(obj))
            {
                StandIn.QueueDestroy(obj, t);
            }
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (Dead(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.DestroyTree();
            }
            else if (obj is Component c)
            {
                c.DestroyComponent();
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        /// <summary>
        /// The cast makes a component argument throw here, whereas Unity accepts a component and
        /// keeps its GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).m_Transform.root.m_GameObject.m_Scene = SceneManager.s_DontDestroy;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// Only components are gathered here, so asking for GameObject or an asset type such as
        /// Material always gives an empty array, unlike Unity.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject go in GameObject.s_Live)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components)
                {
                    if (c is T x && !c.m_Destroyed)
                    {
                        list.Add(x);
                    }
                }
            }
            return list.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original);
        }

        static Object Clone(Object original)
        {
            // A component passed here is copied alone, without its GameObject, whereas Unity
            // clones the whole GameObject and returns the matching component of the copy.
            if (original is not GameObject source)
            {
                return CloneAsset(original);
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    if (c is Behaviour b)
                    {
                        ((Behaviour)pair.Value).m_Enabled = b.m_Enabled;
                    }
                    CopyFields(c, pair.Value, map);
                }
            }
            copy.m_Name = source.m_Name + "(Clone)";
            if (copy.activeInHierarchy)
            {
                GameObject.Activate(copy);
            }
            return copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.m_Name);
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform t)
                {
                    if (t is RectTransform)
                    {
                        go.SwapToRectTransform();
                    }
                    go.m_Transform.CopyFrom(t);
                    map[t] = go.m_Transform;
                }
                else
                {
                    map[c] = go.Attach(c.GetType());
                }
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                CopyTree(child.m_GameObject, map).m_Transform.Link(go.m_Transform);
            }
            return go;
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || !Copyable(f.FieldType)
                        || (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField))))
                    {
                        continue;
                    }
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
                }
            }
        }

        /// <summary>
        /// List&lt;T&gt; is rejected here because its namespace starts with System, so a clone
        /// keeps its own list rather than a copy, whereas Unity copies serialized lists.
        /// </summary>
        static bool Copyable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            return t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && !(t.Namespace ?? "").StartsWith("System");
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null:
                case string:
                    return v;
                case Object o:
                    return map.TryGetValue(o, out Object m) ? m : o;
            }
            if (v.GetType().IsValueType)
            {
                return v;
            }
            object copy = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, copy, map);
            return copy;
        }

        static Object CloneAsset(Object original)
        {
            Type t = original.GetType();
            ConstructorInfo ctor = t.GetConstructor(new[] { t });
            Object copy = ctor != null ? (Object)ctor.Invoke(new object[] { original }) : (Object)original.MemberwiseClone();
            copy.m_Name = original.m_Name + "(Clone)";
            return copy;
        }
    }
}
