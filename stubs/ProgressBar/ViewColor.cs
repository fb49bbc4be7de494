// Stand-in for the progress-bar asset's view base and its colour view (PlayfulSystems.ProgressBar): the bar colour, kept as set.
using UnityEngine;

namespace PlayfulSystems.ProgressBar
{
    /// <summary>Base of the parts that show a ProgressBarPro's value.</summary>
    public abstract class ProgressBarProView : MonoBehaviour { }

    /// <summary>Colours the bar; the colour is the designer's until SetBarColor changes it.</summary>
    public class ViewColor : ProgressBarProView
    {
        [SerializeField] Color m_Color = Color.white;

        public Color GetColor() { return m_Color; }

        public void SetBarColor(Color color) { m_Color = color; }
    }
}
