// Stand-in of Unity's Coroutine and WaitForSeconds (plain: stepped by StandIn.Frame on the engine clock).
using System;
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal readonly IEnumerator m_Routine;
        internal bool m_Done;
        internal object m_Wait;
        int m_Frame;
        double m_Until;

        internal Coroutine(IEnumerator routine)
        {
            m_Routine = routine;
        }

        internal bool Ready
        {
            get
            {
                if (m_Done || Time.frameCount <= m_Frame)
                {
                    return false;
                }
                switch (m_Wait)
                {
                    case AsyncOperation op:
                        return op.isDone;
                    case WaitForSeconds:
                        return StandIn.s_Time + 1e-6 >= m_Until;
                    // Any other yielded value, including another Coroutine, resumes on the next
                    // frame here, while Unity waits for a yielded Coroutine to finish.
                    default:
                        return true;
                }
            }
        }

        internal void Step()
        {
            try
            {
                if (!m_Routine.MoveNext())
                {
                    m_Done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                m_Done = true;
                StandIn.Fail(e);
                return;
            }
            m_Wait = m_Routine.Current;
            m_Frame = Time.frameCount;
            if (m_Wait is WaitForSeconds w)
            {
                m_Until = StandIn.s_Time + w.m_Seconds;
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }
}
