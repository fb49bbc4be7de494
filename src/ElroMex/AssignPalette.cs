/*
 * Gives this renderer its own "_SwapTex" palette texture through a MaterialPropertyBlock. Other
 * renderers that share the material keep their own values. It also runs in edit mode.
 */
using UnityEngine;

namespace ElroMex
{
    [RequireComponent(typeof(Renderer))]
    [ExecuteInEditMode]
    public class AssignPalette : MonoBehaviour
    {
        public SpritePalette Palette;
        private Renderer m_Renderer;
        private MaterialPropertyBlock m_Block;
        private void Awake() => SetPalette(Palette);

        public void SetPalette(SpritePalette palette)
        {
            if (palette == null) return;

            m_Block = new MaterialPropertyBlock();

            m_Renderer = GetComponent<Renderer>();
            // Reading the existing block first keeps any other properties already set on it.
            m_Renderer.GetPropertyBlock(m_Block);
            m_Block.SetTexture("_SwapTex", palette.Texture);
            m_Renderer.SetPropertyBlock(m_Block);
        }
    }
}
