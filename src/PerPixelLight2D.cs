/*
 * Computes a per-pixel 2D shadow for a light sprite each late update. Awake sizes two render
 * targets from the light's scale: an occluder map and a shadow map. Awake also builds a shadow
 * material and wires the shadow map into the renderer's material. When the light's bounds meet
 * CameraBounds, LateUpdateMe asks OccluderCamera to render the area under the light into the
 * occluder map. It then blits that map through the shadow material into the shadow map, which the
 * light material samples. The component registers with UpdateManager while enabled and frees its
 * textures and materials on destroy.
 */
using ElroMex;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class PerPixelLight2D : MonoBehaviour, UpdaterInterface
{
    /// <summary>
    /// Each member name is passed through ToString and enabled as a shader keyword, so renaming a
    /// member changes which keyword both materials enable.
    /// </summary>
    public enum CasterType
    {
        RADIAL_SHADOW,
        DIRECTIONAL_SHADOW,
        STAMP_SHADOW,
        ECLIPSE_SHADOW,
        EXCLUDE_SHADOW,
    }
    /// <summary>
    /// Only the late-update flag is true, so UpdateManager places this component in its late list
    /// alone.
    /// </summary>
    public bool m_UseUpdate => false;
    public bool m_UseFixedUpdate => false;
    public bool m_UseLateUpdate => true;

    [Range(16, 4096)] public int NumRays = 256;
    [Range(32, 4096)] public int Quality = 256;
    [Range(-1, 1)] public float xOffset = 0;
    [Range(-1, 1)] public float yOffset = 0;
    public Vector2 ShadowScale = new Vector2(0.25f, 0.75f);
    public CasterType ShadowType = CasterType.RADIAL_SHADOW;

    private RenderTexture m_OccluderMap;
    private RenderTexture m_ShadowMap;

    private Renderer m_Renderer;
    private Material m_LightMaterial;
    private Material m_ShadowMaterial;

    public RawImage MaskOutput;
    public RawImage DebugShadow;
    public RawImage DebugOcclusion;

    // debug
    private RenderTexture m_DebugMap;

    private float m_LightSize;

    private void Awake()
    {
        // Example with Quality 256: scale (2,4) gives (256,512) for every type but stamp, which
        // gets (256,256). Scale (4,2) gives (256,128) for eclipse and exclude, and (256,256)
        // otherwise.
        Vector3 lightScale = Unity.Mathematics.math.abs(transform.lossyScale);

        Vector2Int resolution;
        //Generate map that matches the aspect ratio of the light
        if (lightScale.y == lightScale.x)
        {
            resolution = new Vector2Int(Quality, Quality);
        }
        else if (lightScale.y > lightScale.x)
        {
            resolution = new Vector2Int(Quality, ShadowType == CasterType.DIRECTIONAL_SHADOW || ShadowType == CasterType.RADIAL_SHADOW || ShadowType == CasterType.ECLIPSE_SHADOW || ShadowType == CasterType.EXCLUDE_SHADOW ? Mathf.RoundToInt(Quality * (lightScale.y / lightScale.x)) : Quality);
        }
        else
        {
            resolution = new Vector2Int(Quality, (ShadowType == CasterType.ECLIPSE_SHADOW || ShadowType == CasterType.EXCLUDE_SHADOW) ? Mathf.RoundToInt(Quality * (lightScale.y / lightScale.x)) : Quality);
        }

        // The scale is already absolute here. The larger axis becomes the square snapshot size
        // passed to OccluderCamera, so the whole light fits in view.
        m_LightSize = Mathf.Max(Mathf.Abs(lightScale.x), Mathf.Abs(lightScale.y));

        // Eclipse and exclude shadows use a full 2D map. Every other type uses a NumRays-wide,
        // one-pixel-tall strip.
        if (ShadowType == CasterType.ECLIPSE_SHADOW || ShadowType == CasterType.EXCLUDE_SHADOW)
        {
            m_ShadowMap = new RenderTexture(resolution.x, resolution.y, 0);
        }
        else m_ShadowMap = new RenderTexture(NumRays, 1, 0);

        m_ShadowMap.wrapMode = TextureWrapMode.Repeat;
        m_ShadowMap.filterMode = (ShadowType == CasterType.DIRECTIONAL_SHADOW ? FilterMode.Bilinear : FilterMode.Point);

        m_OccluderMap = new RenderTexture(resolution.x, resolution.y, 0);
        m_OccluderMap.wrapMode = TextureWrapMode.Clamp;
        m_OccluderMap.filterMode = FilterMode.Point;

        m_ShadowMaterial = new Material(Shader.Find("Unlit/2DShadowMap"));
        m_ShadowMaterial.SetFloat("_Resolution", Quality);
        m_ShadowMaterial.SetVector("_ShadowVector", new Vector4(xOffset, yOffset, ShadowScale.x, ShadowScale.y));
        m_ShadowMaterial.EnableKeyword(ShadowType.ToString());

        m_Renderer = GetComponent<Renderer>();
        // Reading Renderer.material creates a per-renderer material instance, which is why
        // OnDestroy destroys it along with the objects built here.
        m_LightMaterial = m_Renderer.material;
        m_LightMaterial.SetTexture("_ShadowMap", m_ShadowMap);
        m_LightMaterial.SetVector("_ShadowVector", new Vector4(xOffset, yOffset, ShadowScale.x, ShadowScale.y));
        m_LightMaterial.SetVector("_ShadowResolution", new Vector4(resolution.x, resolution.y));
        m_LightMaterial.EnableKeyword(ShadowType.ToString());

        if (MaskOutput != null)
            MaskOutput.texture = m_OccluderMap;

        if (DebugShadow != null)
            DebugShadow.texture = m_ShadowMap;

        if (DebugOcclusion != null)
            DebugOcclusion.texture = m_OccluderMap;
    }

    /// <summary>
    /// For directional shadows the y scale is forced positive and at least 0.1, so -0.05 becomes
    /// 0.1 and -0.5 becomes 0.5. Only shader parameters are refreshed here; texture sizes and
    /// keywords keep the values chosen in Awake.
    /// </summary>
    private void OnValidate()
    {
        if (ShadowType == CasterType.DIRECTIONAL_SHADOW)
        {
            ShadowScale.y = Mathf.Max(0.1f, Mathf.Abs(ShadowScale.y));
        }

        if (m_ShadowMaterial != null)
        {
            m_ShadowMaterial.SetFloat("_Resolution", Quality);
            m_ShadowMaterial.SetVector("_ShadowVector", new Vector4(xOffset, yOffset, ShadowScale.x, ShadowScale.y));
        }

        if (m_LightMaterial != null)
        {
            m_LightMaterial.SetVector("_ShadowVector", new Vector4(xOffset, yOffset, ShadowScale.x, ShadowScale.y));
        }
    }

    private void OnEnable()
    {
        UpdateManager.AddItem(this);
    }

    private void OnDisable()
    {
        UpdateManager.RemoveItem(this);
    }

    private void OnDestroy()
    {
        Destroy(m_OccluderMap);
        Destroy(m_ShadowMap);
        Destroy(m_ShadowMaterial);
        Destroy(m_LightMaterial);
    }

    public void UpdateMe()
    {
    }

    public void FixedUpdateMe()
    {
    }

    /// <summary>
    /// Lights whose renderer is outside the camera bounds skip both passes and keep their last
    /// shadow map. The snapshot must run before the blit, because the blit reads the occluder map
    /// it fills.
    /// </summary>
    public void LateUpdateMe()
    {
        if (!CameraBounds.Instance.Intersects(m_Renderer.bounds))
            return;

        OccluderCamera.Instance.Snapshot(m_OccluderMap, transform, m_LightSize);
        Graphics.Blit(m_OccluderMap, m_ShadowMap, m_ShadowMaterial);
    }
}
