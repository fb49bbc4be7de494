// Stand-in for FMODUnity.RuntimeUtils (FMOD for Unity): converts engine positions to FMOD 3D attributes.
using FMOD;
using UnityEngine;

namespace FMODUnity
{
    /// <summary>Conversions between engine and FMOD types.</summary>
    public static class RuntimeUtils
    {
        public static ATTRIBUTES_3D To3DAttributes(this Vector3 position)
        {
            return new ATTRIBUTES_3D { position = position, forward = Vector3.forward, up = Vector3.up };
        }
    }
}
