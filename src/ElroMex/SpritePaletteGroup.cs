/*
 * Creatable asset bundling a preview sprite, sheets to index, palettes, indexed colors and named
 * groups of byte indexes.
 */
using UnityEngine;

namespace ElroMex
{
    [CreateAssetMenu]
    public class SpritePaletteGroup : ScriptableObject
    {
        [System.Serializable]
        public class Index 
        {
            public string name;
            public byte[] index;
        }

        public Sprite PreviewSprite;

        public Texture2D[] SheetsToIndex;

        public SpritePalette[] Palettes;

        public Color[] IndexedColors;

        public Index[] ColorGroup;

    }
}
