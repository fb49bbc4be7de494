/*
 * Sets the material's _MaskZoom value to m_ZoomPerLevel divided by the camera's zoom, updating
 * only when the zoom changes.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class ZoomMaterialWithCamera : MonoBehaviour
{
    [SerializeField] private ProCamera2DPixelPerfect m_Camera;
    [SerializeField] private Material m_Material;

    [SerializeField] private float m_ZoomPerLevel = 0.25f * 16; // 4
    private int m_ShaderVarID = Shader.PropertyToID("_MaskZoom");
    private int m_CurrentZoom = 0;

    void Update()
    {
        if (m_CurrentZoom != m_Camera.Zoom)
        {
            m_CurrentZoom = m_Camera.Zoom;
            // With the default 4, a zoom of 2 gives 2 and a zoom of 4 gives 1.
            m_Material.SetFloat(m_ShaderVarID, m_ZoomPerLevel / m_CurrentZoom);
        }
    }
}
