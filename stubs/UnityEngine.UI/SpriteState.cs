// Stand-in for UnityEngine.UI.SpriteState (engine UI): a Selectable's sprite-swap sprites, held as set.
using System;

namespace UnityEngine.UI
{
    /// <summary>Sprite-swap settings of a Selectable.</summary>
    [Serializable]
    public struct SpriteState
    {
        Sprite m_DisabledSprite;

        public Sprite disabledSprite { get { return m_DisabledSprite; } set { m_DisabledSprite = value; } }
    }
}
