// Stand-in for UnityEngine.MeshRenderer (engine): draws the MeshFilter's mesh, i.e. nothing; bounds from that mesh.
namespace UnityEngine
{
    /// <summary>Renderer of the mesh held by the same GameObject's MeshFilter.</summary>
    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            MeshFilter f = GetComponent<MeshFilter>();
            return f != null && f.mesh != null ? f.mesh.m_Bounds : new Bounds();
        }
    }
}
