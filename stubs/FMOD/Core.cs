// Stand-in for the FMOD core types (FMOD): result codes and 3D attributes returned by the Studio calls.
using UnityEngine;

namespace FMOD
{
    /// <summary>Result of an FMOD call: OK, or why the call did nothing.</summary>
    public enum RESULT { OK, ERR_INVALID_HANDLE, ERR_INVALID_PARAM }

    /// <summary>Where a sound plays in the world.</summary>
    public struct ATTRIBUTES_3D
    {
        public Vector3 position;
        public Vector3 forward;
        public Vector3 up;
    }
}
