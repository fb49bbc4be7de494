// Stand-in for UnityEngine.Graphics (engine): immediate drawing calls that draw nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count,
            MaterialPropertyBlock properties, ShadowCastingMode castShadows, bool receiveShadows) { }
    }
}
