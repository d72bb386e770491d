// Stand-in of Unity's SceneManager, Scene and LoadSceneMode (plain: engine scenes are not written, so a loaded scene is empty; sceneLoaded handlers fill it).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    internal sealed class SceneData
    {
        public string name;
        public bool untitled;
    }

    public struct Scene
    {
        internal readonly SceneData m_Data;

        internal Scene(SceneData data)
        {
            m_Data = data;
        }

        public string name => m_Data?.name;
    }

    public class SceneManager
    {
        sealed class Load
        {
            public AsyncOperation Op;
            public string Name;
            public LoadSceneMode Mode;
            public bool Sync;
        }

        internal static readonly SceneData s_DontDestroy = new SceneData { name = "DontDestroyOnLoad" };
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<Load> s_Pending = new List<Load>();
        static SceneData s_Active, s_Loading;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene> sceneUnloaded;

        static SceneManager()
        {
            ResetScenes();
        }

        internal static SceneData SceneForNew()
        {
            return s_Loading ?? s_Active;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_Active);
        }

        /// <summary>
        /// Any name loads here, as an empty scene, once Advance runs. Unity refuses a scene that is
        /// missing from the build settings and logs an error.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            s_Pending.Add(new Load { Op = new AsyncOperation(), Name = sceneName, Mode = LoadSceneMode.Single, Sync = true });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var load = new Load { Op = new AsyncOperation(), Name = sceneName, Mode = mode };
            s_Pending.Add(load);
            return load.Op;
        }

        public static bool UnloadScene(string sceneName)
        {
            SceneData s = s_Loaded.Find(x => x.name == sceneName);
            foreach (GameObject go in GameObject.s_Live.ToArray())
            {
                if (go.m_Transform.m_Parent is null && go.m_Scene == s)
                {
                    Object.DestroyImmediate(go);
                }
            }
            s_Loaded.Remove(s);
            if (s_Active == s)
            {
                s_Active = s_Loaded[0];
            }
            Unloaded(s);
            return true;
        }

        internal static void Advance()
        {
            while (s_Pending.Count > 0)
            {
                Load p = s_Pending[0];
                if (!p.Sync && p.Op.progress < 0.9f)
                {
                    p.Op.progress = 0.9f;
                    return;
                }
                if (!p.Op.allowSceneActivation)
                {
                    return;
                }
                s_Pending.RemoveAt(0);
                Activate(p);
                // As in Unity, a coroutine waiting on the load resumes in the frame its scene is activated, before that scene's Start.
                foreach (MonoBehaviour b in StandIn.s_Behaviours.ToArray())
                {
                    b.Resume(p.Op);
                }
            }
        }

        static void Activate(Load p)
        {
            if (p.Mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in GameObject.s_Live.ToArray())
                {
                    if (go.m_Transform.m_Parent is null && go.m_Scene != s_DontDestroy)
                    {
                        Object.DestroyImmediate(go);
                    }
                }
                SceneData[] old = s_Loaded.ToArray();
                s_Loaded.Clear();
                foreach (SceneData s in old)
                {
                    Unloaded(s);
                }
            }
            var scene = new SceneData { name = p.Name };
            s_Loaded.Add(scene);
            if (p.Mode == LoadSceneMode.Single)
            {
                s_Active = scene;
            }
            p.Op.progress = 1f;
            p.Op.isDone = true;
            if (sceneLoaded == null)
            {
                return;
            }
            SceneData prev = s_Loading;
            s_Loading = scene;
            try
            {
                foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
                {
                    try
                    {
                        handler(new Scene(scene), p.Mode);
                    }
                    catch (Exception e)
                    {
                        StandIn.Fail(e);
                    }
                }
            }
            finally
            {
                s_Loading = prev;
            }
        }

        static void Unloaded(SceneData s)
        {
            if (s.untitled || sceneUnloaded == null)
            {
                return;
            }
            foreach (UnityAction<Scene> handler in sceneUnloaded.GetInvocationList())
            {
                try
                {
                    handler(new Scene(s));
                }
                catch (Exception e)
                {
                    StandIn.Fail(e);
                }
            }
        }

        internal static void ResetScenes()
        {
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = new SceneData { name = "", untitled = true };
            s_Loaded.Add(s_Active);
            s_Loading = null;
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
