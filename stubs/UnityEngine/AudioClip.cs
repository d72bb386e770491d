// Stand-in of Unity's AudioClip (plain: samples in memory, nothing is heard).
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] m_Data;

        internal AudioClip() : this(44100, 1, 44100) { }

        AudioClip(int lengthSamples, int channels, int frequency)
        {
            samples = lengthSamples;
            this.channels = channels;
            this.frequency = frequency;
            m_Data = new float[lengthSamples * channels];
        }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        /// <summary>
        /// The stream and _3D arguments are ignored in this stub, which keeps every sample in one
        /// array whatever they say.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, bool _3D)
        {
            return new AudioClip(lengthSamples, channels, frequency) { name = name };
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            if (start < 0 || start > m_Data.Length)
            {
                return false;
            }
            Array.Copy(data, 0, m_Data, start, Math.Min(data.Length, m_Data.Length - start));
            return true;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            if (start < 0 || start > m_Data.Length)
            {
                return false;
            }
            Array.Copy(m_Data, start, data, 0, Math.Min(data.Length, m_Data.Length - start));
            return true;
        }
    }
}
