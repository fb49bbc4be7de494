// Stand-in for UnityEngine.Camera (engine): view settings held as set; Render draws nothing; screen rays from a simple projection.
using System;

namespace UnityEngine
{
    /// <summary>A view. Its pixel size is the target texture's, else the screen's; aspect follows it.</summary>
    public class Camera : Behaviour
    {
        const float NearClip = 0.3f;
        const float FieldOfView = 60f;

        bool m_Orthographic;
        float m_OrthographicSize = 5f;
        Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        int m_CullingMask = -1;
        RenderTexture m_TargetTexture;

        /// <summary>The first enabled camera tagged "MainCamera" on an active object, else the first enabled camera, else null.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (!c.enabled) continue;
                    if (c.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float aspect { get { return (float)PixelWidth / Math.Max(1, PixelHeight); } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        int PixelWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; } }
        int PixelHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; } }

        public void Render() { }

        public void RenderWithShader(Shader shader, string replacementTag) { }

        /// <summary>The ray from the near plane through pixel (x, y), (0, 0) being the bottom-left corner.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float nx = position.x / Math.Max(1, PixelWidth) * 2f - 1f;
            float ny = position.y / Math.Max(1, PixelHeight) * 2f - 1f;
            Transform t = transform;
            Vector3 right = t.right, up = t.up, forward = t.forward;
            if (m_Orthographic)
            {
                float halfH = m_OrthographicSize, halfW = halfH * aspect;
                return new Ray(t.position + right * (nx * halfW) + up * (ny * halfH) + forward * NearClip, forward);
            }
            float tan = (float)Math.Tan(FieldOfView * 0.5f * Math.PI / 180.0);
            Vector3 dir = (forward + right * (nx * tan * aspect) + up * (ny * tan)).normalized;
            return new Ray(t.position + dir * (NearClip / Vector3.Dot(dir, forward)), dir);
        }
    }
}
