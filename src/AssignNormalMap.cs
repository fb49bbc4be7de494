/*
 * Awake writes _NormalTex and _EmissionTex into the renderer's property block, falling back to
 * shared 1x1 textures when a field is left empty: a flat normal colour and black.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class AssignNormalMap : MonoBehaviour
{
    public Texture NormalMap;
    public Texture EmissionMap;

    private Renderer m_Renderer;
    private MaterialPropertyBlock m_Block;

    /// <summary>
    /// Built by the first instance to wake and then reused by every later instance, since they are
    /// static and only created while null.
    /// </summary>
    private static Texture2D m_BlackTex;
    private static Texture2D m_BumpTex;

    private void Awake()
    {
        if (m_BlackTex == null)
        {
            m_BlackTex = new Texture2D(1, 1);
            m_BlackTex.SetPixel(0, 0, Color.black);
            m_BlackTex.Apply();
        }

        if (m_BumpTex == null)
        {
            m_BumpTex = new Texture2D(1, 1);
            // (0.5, 0.5, 1) is the usual tangent-space encoding of an unbent normal pointing
            // straight out.
            m_BumpTex.SetPixel(0, 0, new Color(0.5f, 0.5f, 1, 1));
            m_BumpTex.Apply();
        }

        m_Block = new MaterialPropertyBlock();
        m_Renderer = GetComponent<Renderer>();
        // Reads the existing block first so other per-renderer properties already set on it
        // survive the SetPropertyBlock call.
        m_Renderer.GetPropertyBlock(m_Block);

        if (NormalMap != null)
            m_Block.SetTexture("_NormalTex", NormalMap);
        else
            m_Block.SetTexture("_NormalTex", m_BumpTex);

        if (EmissionMap != null)
            m_Block.SetTexture("_EmissionTex", EmissionMap);
        else
            m_Block.SetTexture("_EmissionTex", m_BlackTex);

        m_Renderer.SetPropertyBlock(m_Block);
    }
}
