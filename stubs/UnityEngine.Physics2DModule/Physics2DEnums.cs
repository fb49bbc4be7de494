// Stand-in for UnityEngine.RigidbodyType2D, RigidbodyInterpolation2D and ForceMode2D (engine 2D physics): the enum values src/ names.
namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1 }

    /// <summary>Kept on the body; the stand-in does not interpolate.</summary>
    public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1 }

    public enum ForceMode2D { Force = 0 }
}
