// The stand-in engine's frame driver (own code): runs frames on a fixed step, carries the input feeds and empties the world between tests.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives frames on a fixed 1/30 s clock instead of real time. Each Frame runs Start, Update,
    /// Tick, the scene advance and the Ticked handlers, then OnPostRender for objects with a
    /// camera, then OnGUI, then the delayed destroys that are due.
    /// </summary>
    public static class StandIn
    {
        public const float Step = 1f / 30f;

        public static event Action Ticked;
        public static event Action Resetting;

        public static List<Touch> Touches = new List<Touch>();
        public static Vector3 MousePosition;
        public static bool[] MouseButtons = new bool[3];
        public static HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        public static List<string> GuiClicks = new List<string>();
        public static List<Exception> Exceptions = new List<Exception>();

        internal static double s_Time;
        internal static int s_Frame;
        internal static bool[] s_PrevMouse = new bool[3];
        internal static HashSet<KeyCode> s_PrevKeys = new HashSet<KeyCode>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, double at)> s_Doomed = new List<(Object, double)>();

        public static void Frame()
        {
            s_Frame++;
            s_Time = s_Frame * (double)Step;
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.Live && b.m_Enabled && !b.m_Started)
                {
                    b.m_Started = true;
                    b.Send("Start");
                }
            }
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.Live && b.m_Enabled && b.m_Started)
                {
                    b.Send("Update");
                }
            }
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.Live)
                {
                    b.Tick();
                }
            }
            SceneManager.Advance();
            Raise(Ticked);
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                Camera cam = b.Live && b.m_Enabled ? b.m_GameObject.GetComponent<Camera>() : null;
                if (cam is not null && cam.enabled)
                {
                    b.Send("OnPostRender");
                }
            }
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.Live && b.m_Enabled)
                {
                    // OnGUI is sent once per frame here, whereas Unity may call it several times a
                    // frame, once per GUI event such as layout and repaint.
                    b.Send("OnGUI");
                }
            }
            for (int pass = 0; pass < 8; pass++)
            {
                var due = s_Doomed.FindAll(d => d.at <= s_Time + 1e-6);
                if (due.Count == 0)
                {
                    break;
                }
                s_Doomed.RemoveAll(d => d.at <= s_Time + 1e-6);
                foreach (var d in due)
                {
                    Object.DestroyImmediate(d.obj);
                }
            }
            Array.Copy(MouseButtons, s_PrevMouse, 3);
            s_PrevKeys = new HashSet<KeyCode>(Keys);
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / (double)Step - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        public static void Reset()
        {
            for (int pass = 0; pass < 4 && GameObject.s_Live.Count > 0; pass++)
            {
                foreach (GameObject go in GameObject.s_Live.ToArray())
                {
                    if (go.m_Transform.m_Parent is null)
                    {
                        Object.DestroyImmediate(go);
                    }
                }
            }
            GameObject.s_Live.Clear();
            s_Behaviours.Clear();
            s_Doomed.Clear();
            s_Time = 0;
            s_Frame = 0;
            Touches.Clear();
            MousePosition = Vector3.zero;
            MouseButtons = new bool[3];
            s_PrevMouse = new bool[3];
            Keys.Clear();
            s_PrevKeys.Clear();
            GuiClicks.Clear();
            SceneManager.ResetScenes();
            Resources.ResetCache();
            PlayerPrefs.ResetAll();
            Application.ResetRecords();
            Exceptions.Clear();
            Raise(Resetting);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_Doomed.Add((obj, s_Time + delay));
        }

        internal static void Fail(Exception e)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine(e.GetType().FullName + ": " + e.Message + Environment.NewLine + e.StackTrace);
        }

        static void Raise(Action handlers)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (Action a in handlers.GetInvocationList())
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Fail(e);
                }
            }
        }
    }
}
