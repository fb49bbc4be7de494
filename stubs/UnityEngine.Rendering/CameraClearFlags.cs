// Stand-in for UnityEngine.CameraClearFlags (engine enum): what a camera clears before drawing.
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2 }
}
