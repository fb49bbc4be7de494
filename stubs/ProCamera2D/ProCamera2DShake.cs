// Stand-in for Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake (ProCamera2D asset): keeps the shake requested by preset index; the camera does not move.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>Shake extension. Instance throws a UnityException when the scene has none (callers catch it).</summary>
    public class ProCamera2DShake : BasePC2D
    {
        static ProCamera2DShake s_Instance;

        /// <summary>The preset last asked for (-1 before any), and whether a shake is on.</summary>
        [System.NonSerialized] public int LastPreset = -1;
        [System.NonSerialized] public bool IsShaking;

        public static ProCamera2DShake Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    ProCamera2DShake[] all = FindObjectsOfType<ProCamera2DShake>();
                    s_Instance = all.Length > 0 ? all[0] : null;
                }
                if (s_Instance == null) throw new MissingShakeException();
                return s_Instance;
            }
        }

        internal override void EngineAwake() { if (s_Instance == null) s_Instance = this; }

        public void Shake(int presetIndex) { LastPreset = presetIndex; IsShaking = true; }

        public void StopShaking() { IsShaking = false; }

        sealed class MissingShakeException : UnityException
        {
            public override string Message { get { return "No ProCamera2DShake in the scene."; } }
        }
    }
}
