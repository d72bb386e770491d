// Stand-in of Unity's MonoBehaviour: magic methods found by name with reflection, coroutines, Invoke timers, print.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> s_Magic = new Dictionary<(Type, string), MethodInfo>();

        internal bool m_Awoken, m_Started, m_OnEnabled;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        readonly List<Timer> m_Timers = new List<Timer>();

        sealed class Timer
        {
            public string Name;
            public double At;
            public float Rate;
        }

        internal bool Live => !m_Destroyed && m_GameObject is not null && m_GameObject.activeInHierarchy;

        internal static MethodInfo FindMethod(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name == name && m.GetParameters().Length == 0)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        internal void Send(string name)
        {
            MethodInfo m;
            lock (s_Magic)
            {
                if (!s_Magic.TryGetValue((GetType(), name), out m))
                {
                    m = FindMethod(GetType(), name);
                    s_Magic[(GetType(), name)] = m;
                }
            }
            if (m != null)
            {
                Call(m);
            }
        }

        internal void Call(MethodInfo m)
        {
            try
            {
                m.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                StandIn.Fail(e.InnerException);
            }
        }

        internal void Wake()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                StandIn.s_Behaviours.Add(this);
                Send("Awake");
            }
            if (m_Enabled && !m_OnEnabled && Live)
            {
                m_OnEnabled = true;
                Send("OnEnable");
            }
        }

        internal void Sleep()
        {
            StopAllCoroutines();
            m_Coroutines.Clear();
            if (m_OnEnabled)
            {
                m_OnEnabled = false;
                Send("OnDisable");
            }
        }

        internal void EnabledChanged()
        {
            if (!m_Awoken || !Live)
            {
                return;
            }
            if (m_Enabled && !m_OnEnabled)
            {
                m_OnEnabled = true;
                Send("OnEnable");
            }
            else if (!m_Enabled && m_OnEnabled)
            {
                m_OnEnabled = false;
                Send("OnDisable");
            }
        }

        internal override void Kill()
        {
            if (m_Destroyed)
            {
                return;
            }
            if (m_Awoken)
            {
                Send("OnDestroy");
            }
            StopAllCoroutines();
            m_Coroutines.Clear();
            m_Timers.Clear();
            StandIn.s_Behaviours.Remove(this);
            m_Destroyed = true;
        }

        internal void Tick()
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                if (c.Ready && Live)
                {
                    c.Step();
                }
            }
            m_Coroutines.RemoveAll(c => c.m_Done);
            foreach (Timer t in m_Timers.ToArray())
            {
                if (StandIn.s_Time + 1e-6 < t.At || !Live)
                {
                    continue;
                }
                t.At += t.Rate;
                Call(FindMethod(GetType(), t.Name));
            }
        }

        internal void Resume(AsyncOperation op)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                if (c.m_Wait == op && !c.m_Done && Live)
                {
                    c.Step();
                }
            }
        }

        /// <summary>
        /// Here a coroutine starts and runs to its first yield even on an inactive object, whereas
        /// Unity refuses, logs an error and returns null.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(routine);
            m_Coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_Coroutines)
            {
                c.m_Done = true;
            }
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            m_Timers.Add(new Timer { Name = methodName, At = StandIn.s_Time + time, Rate = repeatRate });
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
