// Stand-in of Unity's Resources and TextAsset: TextAssets, prefab files (JSON) and art placeholders read from the output's Resources folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class Resources
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), Object> s_Cache = new Dictionary<(Type, string), Object>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object
        {
            return (T)LoadAsset(path, typeof(T));
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var key in s_Cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList())
            {
                s_Cache.Remove(key);
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { isDone = true, progress = 1f };
        }

        internal static void ResetCache()
        {
            s_Cache.Clear();
        }

        internal static Object LoadAsset(string path, Type type)
        {
            if (s_Cache.TryGetValue((type, path), out Object cached) && cached)
            {
                return cached;
            }
            Object o = Read(path, type);
            if (o is null)
            {
                s_Cache.Remove((type, path));
            }
            else
            {
                s_Cache[(type, path)] = o;
            }
            return o;
        }

        static Object Read(string path, Type type)
        {
            string file = Path.Combine(Root, path);
            string last = Path.GetFileName(path);
            if (type == typeof(GameObject))
            {
                return File.Exists(file + ".prefab") ? LoadPrefab(file + ".prefab") : null;
            }
            if (type == typeof(TextAsset))
            {
                string found = new[] { ".json", ".txt" }.Select(e => file + e).FirstOrDefault(File.Exists);
                return found == null ? null : new TextAsset(File.ReadAllText(found)) { name = last };
            }
            if (typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                return null;
            }
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = last;
            if (asset is Texture2D tex)
            {
                string image = new[] { ".png", ".jpg" }.Select(e => file + e).FirstOrDefault(File.Exists);
                if (image != null)
                {
                    tex.LoadImage(File.ReadAllBytes(image));
                    tex.name = last;
                }
            }
            return asset;
        }

        static GameObject LoadPrefab(string file)
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
            var built = new List<(object, JsonElement)>();
            GameObject.s_PrefabMode++;
            try
            {
                GameObject root = Build(doc.RootElement, null, built, file);
                foreach (var (target, e) in built)
                {
                    Fill(target, e, root);
                }
                return root;
            }
            finally
            {
                GameObject.s_PrefabMode--;
            }
        }

        static GameObject Build(JsonElement e, Transform parent, List<(object, JsonElement)> built, string file)
        {
            var go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject");
            if (e.TryGetProperty("active", out JsonElement a) && !a.GetBoolean())
            {
                go.m_ActiveSelf = false;
            }
            if (e.TryGetProperty("components", out JsonElement cs))
            {
                foreach (JsonElement ce in cs.EnumerateArray())
                {
                    string typeName = ce.GetProperty("type").GetString();
                    Type type = FindType(typeName);
                    if (type == null)
                    {
                        Debug.LogError(file + ": unknown component type " + typeName);
                        continue;
                    }
                    if (typeof(Transform).IsAssignableFrom(type))
                    {
                        if (type == typeof(RectTransform))
                        {
                            go.SwapToRectTransform();
                        }
                        built.Add((go.m_Transform, ce));
                    }
                    else
                    {
                        built.Add((go.Attach(type), ce));
                    }
                }
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                go.AddRequired(c.GetType());
            }
            if (parent is not null)
            {
                go.m_Transform.Link(parent);
            }
            if (e.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement ch in children.EnumerateArray())
                {
                    Build(ch, go.m_Transform, built, file);
                }
            }
            return go;
        }

        internal static Type FindType(string name)
        {
            if (s_Types.TryGetValue(name, out Type t))
            {
                return t;
            }
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            string[] candidates = name.Contains('.') ? new[] { name } : new[] { "UnityEngine." + name, "UnityEngine.UI." + name, name };
            foreach (string candidate in candidates)
            {
                foreach (Assembly asm in assemblies)
                {
                    t = asm.GetType(candidate);
                    if (t != null)
                    {
                        return s_Types[name] = t;
                    }
                }
            }
            return null;
        }

        static void Fill(object target, JsonElement e, GameObject root)
        {
            foreach (JsonProperty p in e.EnumerateObject())
            {
                if (p.Name == "type")
                {
                    continue;
                }
                FieldInfo field = null;
                PropertyInfo prop = null;
                for (Type t = target.GetType(); t != null && field == null; t = t.BaseType)
                {
                    field = t.GetField(p.Name, Declared);
                }
                for (Type t = target.GetType(); t != null && field == null && prop == null; t = t.BaseType)
                {
                    prop = t.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                }
                if (field != null)
                {
                    field.SetValue(target, Convert(p.Value, field.FieldType, root));
                }
                else if (prop != null && prop.SetMethod != null && prop.SetMethod.IsPublic)
                {
                    prop.SetValue(target, Convert(p.Value, prop.PropertyType, root));
                }
                else
                {
                    Debug.LogError("Prefab " + root.m_Name + ": " + target.GetType().Name + " has no settable member " + p.Name);
                }
            }
        }

        static object Convert(JsonElement v, Type t, GameObject root)
        {
            if (v.ValueKind == JsonValueKind.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (t == typeof(string))
            {
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            }
            if (t.IsEnum)
            {
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            }
            if (t == typeof(bool))
            {
                return v.GetBoolean();
            }
            if (t.IsPrimitive)
            {
                return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                string s = v.GetString();
                if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t))
                {
                    return LoadAsset(s, t);
                }
                Transform found = s.Length == 0 ? root.m_Transform : root.m_Transform.Find(s);
                if (found is null)
                {
                    return null;
                }
                return t == typeof(GameObject) ? found.m_GameObject : found.m_GameObject.GetComponent(t);
            }
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                Array arr = Array.CreateInstance(et, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement x in v.EnumerateArray())
                {
                    arr.SetValue(Convert(x, et, root), i++);
                }
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement x in v.EnumerateArray())
                {
                    list.Add(Convert(x, t.GetGenericArguments()[0], root));
                }
                return list;
            }
            if (v.ValueKind == JsonValueKind.Array)
            {
                List<double> nums = v.EnumerateArray().Select(x => x.GetDouble()).ToList();
                nums.Add(t.Name == "Color32" ? 255 : t.Name == "Color" ? 1 : 0);
                foreach (int count in new[] { nums.Count - 1, nums.Count })
                {
                    foreach (ConstructorInfo c in t.GetConstructors())
                    {
                        ParameterInfo[] ps = c.GetParameters();
                        if (ps.Length == count && ps.All(q => q.ParameterType.IsPrimitive))
                        {
                            return c.Invoke(ps.Select((q, i) => System.Convert.ChangeType(nums[i], q.ParameterType, CultureInfo.InvariantCulture)).ToArray());
                        }
                    }
                }
            }
            object o = t.IsValueType ? Activator.CreateInstance(t) : Object.CreateBlank(t);
            Fill(o, v, root);
            return o;
        }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            m_Text = text;
        }

        public string text => m_Text;
    }
}
