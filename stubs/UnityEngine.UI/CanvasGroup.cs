// Stand-in for UnityEngine.CanvasGroup (engine UI): group alpha, held as set.
namespace UnityEngine
{
    /// <summary>Group settings for a UI subtree.</summary>
    public class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }
}
