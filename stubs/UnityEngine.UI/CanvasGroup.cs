// Stand-in for UnityEngine.CanvasGroup (engine UI): group alpha and interactable flag, held as set.
namespace UnityEngine
{
    /// <summary>Group settings for a UI subtree; interactable gates the buttons below it.</summary>
    public class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        bool m_Interactable = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }
}
