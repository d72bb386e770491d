// Stand-in of Unity's Resources and TextAsset: TextAssets, prefab files (JSON) and art placeholders read from the output's Resources folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets from a Resources folder beside the built program and caches each one by type
    /// and path, until UnloadAsset or ResetCache drops it. Prefabs come from JSON .prefab files.
    /// The whole object tree is built first, and fields are filled afterwards, so that a reference
    /// can name any object in the tree by its path from the root.
    /// </summary>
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
            // Unlike Unity, nothing is unloaded here; the operation comes back already done.
            return new AsyncOperation { isDone = true, progress = 1f };
        }

        internal static void ResetCache()
        {
            s_Cache.Clear();
        }

        internal static Object LoadAsset(string path, Type type)
        {
            if (!s_Cache.TryGetValue((type, path), out Object o))
            {
                s_Cache[(type, path)] = o = Read(path, type);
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
                // Only a .json file yields a TextAsset here, whereas Unity also reads .txt, .bytes
                // and other text extensions.
                return File.Exists(file + ".json") ? new TextAsset(File.ReadAllText(file + ".json")) { name = last } : null;
            }
            // Unlike Unity, which returns null for a missing asset, every other type always gets a
            // new empty instance named after the last part of the path, whether or not a file
            // exists.
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = last;
            return asset;
        }

        static GameObject LoadPrefab(string file)
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
            var built = new List<(object, JsonElement)>();
            GameObject.s_PrefabMode++;
            try
            {
                GameObject root = Build(doc.RootElement, null, built);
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

        static GameObject Build(JsonElement e, Transform parent, List<(object, JsonElement)> built)
        {
            var go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject");
            if (e.TryGetProperty("components", out JsonElement cs))
            {
                foreach (JsonElement ce in cs.EnumerateArray())
                {
                    Type type = FindType(ce.GetProperty("type").GetString());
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
                    Build(ch, go.m_Transform, built);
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
                else
                {
                    prop.SetValue(target, Convert(p.Value, prop.PropertyType, root));
                }
            }
        }

        static object Convert(JsonElement v, Type t, GameObject root)
        {
            if (t == typeof(bool))
            {
                return v.GetBoolean();
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                Transform found = root.m_Transform.Find(v.GetString());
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
            double[] nums = v.EnumerateArray().Select(x => x.GetDouble()).ToArray();
            ConstructorInfo c = t.GetConstructors().First(k => k.GetParameters().Length == nums.Length);
            return c.Invoke(c.GetParameters().Select((q, i) => System.Convert.ChangeType(nums[i], q.ParameterType, CultureInfo.InvariantCulture)).ToArray());
        }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset(string text)
        {
            m_Text = text;
        }

        public string text => m_Text;
    }
}
