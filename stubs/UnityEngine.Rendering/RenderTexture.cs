// Stand-in for UnityEngine.RenderTexture (engine): a render target that holds its size; nothing is drawn into it.
namespace UnityEngine
{
    /// <summary>A camera or Blit target.</summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : base(width, height) { }

        public void Release() { }
    }
}
