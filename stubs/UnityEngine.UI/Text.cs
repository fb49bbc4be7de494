// Stand-in for UnityEngine.UI.Text (engine UI): a label whose string is held as set.
namespace UnityEngine.UI
{
    /// <summary>A UI label.</summary>
    public class Text : MaskableGraphic
    {
        string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
