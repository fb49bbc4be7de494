// Stand-in for UnityEngine.UI.ColorBlock (engine UI): a Selectable's tint colours and fade time, held as set.
using System;

namespace UnityEngine.UI
{
    /// <summary>Tint settings of a Selectable.</summary>
    [Serializable]
    public struct ColorBlock
    {
        Color m_NormalColor;
        float m_FadeDuration;

        public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
        public float fadeDuration { get { return m_FadeDuration; } set { m_FadeDuration = value; } }

        internal static ColorBlock Default { get { return new ColorBlock { m_NormalColor = Color.white, m_FadeDuration = 0.1f }; } }
    }
}
