// Stand-in for UnityEngine.AudioSource (engine): settings held as set; Play plays nothing but is "playing" for the clip's length.
using System;

namespace UnityEngine
{
    /// <summary>A sound emitter. isPlaying is true from Play until the clip's length has passed (unscaled), always when looping.</summary>
    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        bool m_PlayOnAwake = true;
        bool m_Loop;
        float m_Volume = 1f;
        float m_SpatialBlend;
        float m_DopplerLevel = 1f;
        float m_Spread;
        float m_MinDistance = 1f;
        float m_MaxDistance = 500f;
        AudioRolloffMode m_RolloffMode = AudioRolloffMode.Logarithmic;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_StartTime;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float spatialBlend { get { return m_SpatialBlend; } set { m_SpatialBlend = Mathf.Clamp01(value); } }
        public float dopplerLevel { get { return m_DopplerLevel; } set { m_DopplerLevel = value; } }
        public float spread { get { return m_Spread; } set { m_Spread = value; } }
        public float minDistance { get { return m_MinDistance; } set { m_MinDistance = value; } }
        public float maxDistance { get { return m_MaxDistance; } set { m_MaxDistance = value; } }
        public AudioRolloffMode rolloffMode { get { return m_RolloffMode; } set { m_RolloffMode = value; } }

        public bool isPlaying
        {
            get
            {
                // An inactive or disabled source reports false here, but m_Playing stays set, so
                // re-enabling it within the clip's length reports it as playing again; in Unity,
                // disabling an AudioSource stops its sound.
                if (!m_Playing || m_Clip == null || !isActiveAndEnabled) return false;
                return m_Loop || Time.unscaledTime - m_StartTime < m_Clip.m_Length;
            }
        }

        public void Play()
        {
            m_Playing = true;
            m_StartTime = Time.unscaledTime;
        }

        internal override void EngineAwake()
        {
            if (m_PlayOnAwake && m_Clip != null && m_Enabled) Play();
        }
    }
}
