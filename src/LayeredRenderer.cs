/*
 * Renders this camera by hand once per Layers entry each frame, each pass with its own culling
 * mask, target texture and optional replacement shader.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class LayeredRenderer : MonoBehaviour
{
    [System.Serializable]
    public struct LayerRender
    {
        public LayerMask LayerMask;
        public RenderTexture RenderTexture;
        public Shader Shader;
    }

    public LayerRender[] Layers;

    private Camera m_Camera;

    private void Awake()
    {
        m_Camera = GetComponent<Camera>();
        // Disabled so Unity does not also render it automatically; only the manual passes below
        // draw.
        m_Camera.enabled = false;
    }

    private void LateUpdate()
    {
        for (int i = 0; i < Layers.Length; i++)
        {
            // The last entry's mask and target texture stay set on the camera after the loop.
            m_Camera.cullingMask = (int)Layers[i].LayerMask;
            m_Camera.targetTexture = Layers[i].RenderTexture;
            if (Layers[i].Shader == null)
                m_Camera.Render();
            else
                m_Camera.RenderWithShader(Layers[i].Shader, null);
        }
    }
}
