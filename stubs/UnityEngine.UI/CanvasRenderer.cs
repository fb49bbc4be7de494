// Stand-in for UnityEngine.CanvasRenderer (engine UI): the tint a Graphic's colour fades apply to; draws nothing.
namespace UnityEngine
{
    /// <summary>Holds the fade tint of a UI graphic (white unless a CrossFadeColor changed it).</summary>
    public class CanvasRenderer : Component
    {
        Color m_Color = Color.white;

        public Color GetColor() { return m_Color; }
        internal void SetColor(Color color) { m_Color = color; }
    }
}
