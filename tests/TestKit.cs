// Test helper: empties the stand-in engine and the app's singletons between tests, and builds
// what a scene would hold (objects made inactive, fields wired, then activated, as in Unity).
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class TestKit
{
    static readonly string[] Settings = { "CAMERA_IMAGE", "GALLERY_IMAGE", "PERMISSION" };

    /// <summary>The engine, the app's singletons and the settings as a new user has them.</summary>
    public static void Reset()
    {
        StandIn.Reset();
        foreach (Type type in typeof(GameMgr).Assembly.GetTypes())
        {
            for (Type b = type.BaseType; b != null; b = b.BaseType)
            {
                if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Singleton<>))
                {
                    b.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
                }
            }
        }
        foreach (string name in Settings)
        {
            Environment.SetEnvironmentVariable(name, null);
        }
        string data = Path.Combine(Path.GetTempPath(), "rls-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", data);
    }

    /// <summary>Loads the scene (one frame) and runs build while its objects are made.</summary>
    public static void LoadScene(string sceneName, Action build)
    {
        UnityAction<Scene, LoadSceneMode> handler = null;
        handler = (scene, mode) =>
        {
            if (scene.name == sceneName)
            {
                SceneManager.sceneLoaded -= handler;
                build();
            }
        };
        SceneManager.sceneLoaded += handler;
        SceneManager.LoadScene(sceneName);
        StandIn.Frame();
    }

    /// <summary>A root Canvas as large as the screen, with an EventSystem beside it.</summary>
    public static RectTransform Canvas()
    {
        new GameObject("EventSystem", typeof(EventSystem));
        return new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).GetComponent<RectTransform>();
    }

    /// <summary>
    /// A new inactive object holding T under parent, its unset serialized fields of a component
    /// or GameObject type filled with new child objects of the field's type.
    /// </summary>
    public static T Make<T>(Transform parent = null, string name = null, bool fill = true) where T : Component
    {
        GameObject obj = new GameObject(name ?? typeof(T).Name, typeof(RectTransform));
        obj.SetActive(false);
        if (parent != null)
        {
            obj.transform.SetParent(parent, false);
        }
        T component = obj.GetComponent<T>() ?? obj.AddComponent<T>();
        if (fill)
        {
            Fill(component);
        }
        return component;
    }

    public static void Fill(Component component)
    {
        for (Type t = component.GetType(); t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                bool serialized = f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
                Type ft = f.FieldType;
                if (!serialized || ft.IsAbstract || !(ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)))
                {
                    continue;
                }
                object value = f.GetValue(component);
                if (value != null && !(value is UnityEngine.Object o && o == null))
                {
                    continue;
                }
                GameObject child = new GameObject(f.Name, typeof(RectTransform));
                child.transform.SetParent(component.transform, false);
                if (ft == typeof(GameObject))
                {
                    f.SetValue(component, child);
                }
                else
                {
                    f.SetValue(component, child.GetComponent(ft) ?? child.AddComponent(ft));
                }
            }
        }
    }

    public static void Click(Button button)
    {
        button.onClick.Invoke();
        StandIn.Frame();
    }

    /// <summary>The repository's root (the folder that holds RainbowLensSelfie.sln).</summary>
    public static string Root
    {
        get
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "RainbowLensSelfie.sln")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }
    }

    /// <summary>The face photo that .ci/run takes out of Debian's python3-skimage package.</summary>
    public static string FacePhoto => Path.Combine(Root, "tests", "data", "astronaut.png");
}
