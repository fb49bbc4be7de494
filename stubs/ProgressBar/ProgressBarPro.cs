// Stand-in for PlayfulSystems.ProgressBar.ProgressBarPro (progress-bar asset): keeps the bar's value; draws nothing.
using UnityEngine;

namespace PlayfulSystems.ProgressBar
{
    /// <summary>A bar whose <see cref="Value"/> is current / max, clamped to 0..1 (0 when max is 0).</summary>
    public class ProgressBarPro : MonoBehaviour
    {
        [SerializeField] [Range(0f, 1f)] float m_Value = 1f;

        public float Value { get { return m_Value; } }

        public void SetValue(float currentValue, float maxValue, bool skipAnimation = false)
        {
            m_Value = maxValue != 0f ? Mathf.Clamp01(currentValue / maxValue) : 0f;
        }
    }
}
