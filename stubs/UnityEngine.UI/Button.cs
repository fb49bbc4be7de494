// Stand-in for UnityEngine.UI.Button (engine UI): a Selectable with an onClick event that really calls its listeners.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>A clickable control; the host clicks it with EventSystem.Click.</summary>
    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }
}
