// Stand-in for FMODUnity.StudioEventEmitter (FMOD for Unity): a component that plays one event while enabled and keeps its parameters.
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    /// <summary>
    /// Plays <see cref="Event"/> on enable when <see cref="PlayOnEnable"/> is set and stops it on disable.
    /// Parameters set before the event plays are applied when it starts.
    /// </summary>
    public class StudioEventEmitter : MonoBehaviour
    {
        [EventRef] public string Event = "";
        public bool PlayOnEnable = true;

        [System.NonSerialized] EventInstance m_Instance;
        [System.NonSerialized] Dictionary<string, float> m_Parameters = new Dictionary<string, float>();

        void OnEnable() { if (PlayOnEnable) Play(); }
        void OnDisable() { Stop(); }
        void OnDestroy() { if (m_Instance.isValid()) m_Instance.release(); }

        public void Play()
        {
            if (!m_Instance.isValid())
            {
                m_Instance = RuntimeManager.CreateInstance(Event);
                if (!m_Instance.isValid()) return;
                RuntimeManager.AttachInstanceToGameObject(m_Instance, transform, null);
            }
            foreach (KeyValuePair<string, float> p in m_Parameters) m_Instance.setParameterByName(p.Key, p.Value);
            m_Instance.start();
        }

        public void Stop() { m_Instance.stop(STOP_MODE.ALLOWFADEOUT); }

        public void SetParameter(string name, float value, bool ignoreseekspeed = false)
        {
            m_Parameters[name] = value;
            m_Instance.setParameterByName(name, value, ignoreseekspeed);
        }
    }
}
