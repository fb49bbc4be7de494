/*
 * Asset holding a named colour palette whose Texture is built once, on first read, as a 256×1
 * point-filtered strip filled from the left; it is not rebuilt when Colors changes.
 */
using UnityEngine;

namespace ElroMex
{
	[CreateAssetMenu]
	public class SpritePalette : ScriptableObject
	{
		public SpritePaletteGroup Group;
		public string Name;
		public Color[] Colors;

		private Texture2D m_Texture;

		public Texture2D Texture
		{
			get
			{
				if (m_Texture == null)
				{
					m_Texture = new Texture2D(256, 1, TextureFormat.ARGB32, false);
					m_Texture.filterMode = FilterMode.Point;
					m_Texture.SetPixels(0, 0, Colors.Length, 1, Colors);
					m_Texture.Apply();
				}

				return m_Texture;
			}
		}
	}
}
