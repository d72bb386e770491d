// Stand-in of Unity's Object: name, fake null, Instantiate (deep copy of a GameObject tree), Destroy, DontDestroyOnLoad, FindObjectOfType(s).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal string m_Name = "";
        internal bool m_Destroyed;

        public string name
        {
            get { return this is Component c && c.m_GameObject is not null ? c.m_GameObject.m_Name : m_Name; }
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

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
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

        public static void DestroyObject(Object obj, float t = 0f)
        {
            Destroy(obj, t);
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
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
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

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (!Dead(go) && !go.m_Prefab)
            {
                go.m_Transform.root.m_GameObject.m_Scene = SceneManager.s_DontDestroy;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject go in GameObject.s_Live)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T g)
                {
                    list.Add(g);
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
            return (T)Clone(original, null, false, false, default, default);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, false, default, default);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays, false, default, default);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, false, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, true, position, rotation);
        }

        static Object Clone(Object original, Transform parent, bool worldStays, bool placed, Vector3 position, Quaternion rotation)
        {
            if (Dead(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
            if (source is null)
            {
                return CloneAsset(original);
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            GameObject.s_Building++;
            try
            {
                copy = CopyTree(source, map);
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
                if (parent is not null)
                {
                    copy.m_Transform.SetParent(parent, worldStays);
                }
                if (placed)
                {
                    copy.m_Transform.position = position;
                    copy.m_Transform.rotation = rotation;
                }
            }
            finally
            {
                GameObject.s_Building--;
            }
            if (copy.activeInHierarchy)
            {
                GameObject.Activate(copy);
            }
            return original is GameObject ? copy : map[original];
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
                    if ((f.IsInitOnly && !engine) || f.IsDefined(typeof(NonSerializedAttribute)) || !Copyable(f.FieldType)
                        || (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField))))
                    {
                        continue;
                    }
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
                }
            }
        }

        static bool Copyable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Copyable(t.GetGenericArguments()[0]);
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
                case Array a:
                    var na = (Array)a.Clone();
                    if (!a.GetType().GetElementType().IsValueType)
                    {
                        for (int i = 0; i < a.Length; i++)
                        {
                            na.SetValue(CopyValue(a.GetValue(i), map), i);
                        }
                    }
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l)
                    {
                        nl.Add(CopyValue(e, map));
                    }
                    return nl;
            }
            if (v.GetType().IsValueType)
            {
                return v;
            }
            object copy = CreateBlank(v.GetType());
            CopyFields(v, copy, map);
            return copy;
        }

        internal static object CreateBlank(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        static Object CloneAsset(Object original)
        {
            Type t = original.GetType();
            ConstructorInfo ctor = t.GetConstructor(new[] { t });
            Object copy;
            if (ctor != null)
            {
                copy = (Object)ctor.Invoke(new object[] { original });
            }
            else
            {
                copy = (Object)original.MemberwiseClone();
                for (Type k = t; k != typeof(Object); k = k.BaseType)
                {
                    foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(copy);
                        if (v is Array a)
                        {
                            f.SetValue(copy, a.Clone());
                        }
                        else if (v is ICollection && v.GetType().IsGenericType)
                        {
                            f.SetValue(copy, Activator.CreateInstance(v.GetType(), v));
                        }
                    }
                }
            }
            copy.m_Name = original.m_Name + "(Clone)";
            copy.m_Destroyed = false;
            return copy;
        }
    }
}
