// Stand-in for UnityEngine.MeshFilter (engine): holds the mesh a MeshRenderer would draw.
namespace UnityEngine
{
    /// <summary>The mesh of a GameObject.</summary>
    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }
}
