// Stand-in for UnityEngine.Experimental.PlayerLoop (engine): the phase markers of the frame loop.
namespace UnityEngine.Experimental.PlayerLoop
{
    public struct Initialization { }
    public struct FixedUpdate { }
    public struct Update { }
    public struct PreLateUpdate
    {
        public struct ParticleSystemBeginUpdateAll { }
    }
    public struct PostLateUpdate { }
}
