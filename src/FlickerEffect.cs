/*
 * Drives a random flicker across a set of renderers. OnEnable registers with UpdateManager, and
 * each LateUpdateMe eases one shared brightness toward a fresh random target, then sets every
 * renderer's _Strength to that brightness times the value it held at Awake. Awake must run before
 * the first LateUpdateMe, as it builds the per-renderer wrappers the loop walks.
 */
using Unity.Mathematics;
using UnityEngine;

public class FlickerEffect : MonoBehaviour, UpdaterInterface
{
    [SerializeField] private Renderer[] m_LightRenderer;

    private Light m_AddLight;
    private Light m_MulLight;
    private Light[] m_Light;

    private float m_FlickerSpeed = 6f;

    private float m_Brightness = 1f;

    /// <summary>
    /// The flags report that only the late hook does work; UpdateMe and FixedUpdateMe are empty.
    /// </summary>
    public bool m_UseUpdate { get { return false; } }
    public bool m_UseFixedUpdate { get { return false; } }
    public bool m_UseLateUpdate { get { return true; } }

    public void FixedUpdateMe(){}
    public void UpdateMe() {}

    private void Awake()
    {
        // One wrapper per array slot, including null slots, whose wrappers keep a null material
        // and do nothing.
        m_Light = new Light[m_LightRenderer.Length];
        for (int i = 0; i < m_Light.Length; i++)
            m_Light[i] = new Light(m_LightRenderer[i]);
    }

    public void LateUpdateMe()
    {
        float targetBrightness = UnityEngine.Random.Range(0f, 1f);
        // math.lerp does not clamp, so m_Brightness eases about deltaTime*6 of the way toward a new random
        // target each frame (0.1 at 60 fps). Frames longer than 1/6 s overshoot.
        m_Brightness = math.lerp(m_Brightness, targetBrightness, Time.deltaTime * m_FlickerSpeed);

        for (int i = 0; i < m_Light.Length; i++)
            m_Light[i].Update(m_Brightness);
    }

    private class Light
    {
        /// <summary>
        /// Static, so all wrappers share one lookup of the property ID.
        /// </summary>
        static int ShaderVarID = Shader.PropertyToID("_Strength");

        private Material m_Material;
        private float m_BaseBrightness;

        public Light(Renderer renderer)
        {
            if (renderer != null)
            {
                // Reading renderer.material gives this renderer its own material instance, so
                // flicker changes do not reach the shared asset.
                m_Material = renderer.material;
                // The starting value scales every later update: base 2 at brightness 0.4 gives
                // 0.8.
                m_BaseBrightness = m_Material.GetFloat(ShaderVarID);
            }
        }

        public void Update(float normalizedBrightness)
        {
            if (m_Material != null)
                m_Material.SetFloat(ShaderVarID, normalizedBrightness * m_BaseBrightness);
        }
    }

    public void OnEnable()
    {
        UpdateManager.AddItem(this);
    }

    public void OnDisable()
    {
        UpdateManager.RemoveItem(this);
    }
}
