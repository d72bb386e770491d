// Stand-in of Unity's AudioSource (plain: a clip "plays" for its length in engine time, nothing is heard).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        static readonly List<AudioSource> s_Playing = new List<AudioSource>();
        bool m_Paused;

        static AudioSource()
        {
            StandIn.Ticked += Tick;
            StandIn.Resetting += s_Playing.Clear;
        }

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float time { get; set; }
        public bool isPlaying { get { return s_Playing.Contains(this); } }

        public void Play()
        {
            if (!m_Paused)
            {
                time = 0f;
            }
            m_Paused = false;
            if (clip != null && !s_Playing.Contains(this))
            {
                s_Playing.Add(this);
            }
        }

        public void Stop()
        {
            s_Playing.Remove(this);
            m_Paused = false;
            time = 0f;
        }

        public void Pause()
        {
            if (s_Playing.Remove(this))
            {
                m_Paused = true;
            }
        }

        static void Tick()
        {
            foreach (AudioSource s in s_Playing.ToArray())
            {
                if (s == null || s.clip == null || !s.enabled || !s.gameObject.activeInHierarchy)
                {
                    s_Playing.Remove(s);
                    continue;
                }
                s.time += Time.deltaTime;
                float len = s.clip.length;
                if (s.time >= len)
                {
                    if (s.loop && len > 0f)
                    {
                        s.time %= len;
                    }
                    else
                    {
                        s.Stop();
                    }
                }
            }
        }
    }
}
