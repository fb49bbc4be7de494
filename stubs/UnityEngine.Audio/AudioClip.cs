// Stand-in for UnityEngine.AudioClip (engine): a sound known by name and length; no samples are kept.
using System;

namespace UnityEngine
{
    /// <summary>A sound asset; a new AudioClip() is a silent placeholder of length 0.</summary>
    public class AudioClip : Object
    {
        internal float m_Length;

        /// <summary>Host entry: a clip of lengthSamples samples at frequency Hz (its length in seconds is their ratio).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }
}
