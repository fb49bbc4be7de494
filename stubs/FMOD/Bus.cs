// Stand-in for FMOD.Studio.Bus (FMOD): a mixer bus handle that keeps its volume.
namespace FMOD.Studio
{
    /// <summary>Handle to a mixer bus; the default value is invalid and ignores calls.</summary>
    public struct Bus
    {
        internal BusState m_State;

        internal Bus(BusState state) { m_State = state; }

        public RESULT setVolume(float volume)
        {
            if (m_State == null) return RESULT.ERR_INVALID_HANDLE;
            m_State.volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            volume = 0f;
            if (m_State == null) return RESULT.ERR_INVALID_HANDLE;
            volume = m_State.volume;
            return RESULT.OK;
        }
    }

    /// <summary>The state behind a Bus handle (one per path).</summary>
    internal sealed class BusState
    {
        public float volume = 1f;
    }
}
