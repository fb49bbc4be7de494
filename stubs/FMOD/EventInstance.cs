// Stand-in for FMOD.Studio.EventInstance and STOP_MODE (FMOD): a handle to one event that keeps its parameters, position and playing state; start prints a line.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    /// <summary>Handle to a playing or stopped event; the default value is an invalid handle on which every call does nothing.</summary>
    public struct EventInstance
    {
        internal EventState m_State;

        internal EventInstance(EventState state) { m_State = state; }

        public bool isValid() { return m_State != null; }

        /// <summary>Host/test view: the event path and whether it plays.</summary>
        public string Path { get { return m_State?.path; } }
        public bool IsPlaying { get { return m_State != null && m_State.playing; } }

        public RESULT start()
        {
            if (m_State == null) return RESULT.ERR_INVALID_HANDLE;
            m_State.playing = true;
            Debug.Log("FMOD: start " + m_State.path);
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            if (m_State == null) return RESULT.ERR_INVALID_HANDLE;
            m_State.playing = false;
            return RESULT.OK;
        }

        public RESULT release()
        {
            if (m_State == null) return RESULT.ERR_INVALID_HANDLE;
            FMODUnity.RuntimeManager.s_Instances.Remove(m_State);
            return RESULT.OK;
        }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            if (m_State == null) return RESULT.ERR_INVALID_HANDLE;
            if (string.IsNullOrEmpty(name)) return RESULT.ERR_INVALID_PARAM;
            m_State.parameters[name] = value;
            return RESULT.OK;
        }

        /// <summary>The value last set under that name, 0 if never set.</summary>
        public RESULT getParameterByName(string name, out float value)
        {
            value = 0f;
            if (m_State == null) return RESULT.ERR_INVALID_HANDLE;
            if (name != null) m_State.parameters.TryGetValue(name, out value);
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            if (m_State == null) return RESULT.ERR_INVALID_HANDLE;
            m_State.attributes = attributes;
            return RESULT.OK;
        }
    }

    /// <summary>The state behind an EventInstance handle.</summary>
    internal sealed class EventState
    {
        public string path;
        public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        public bool playing;
        public ATTRIBUTES_3D attributes;
        public Transform attachedTo;
    }
}
