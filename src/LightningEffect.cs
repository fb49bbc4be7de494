/*
 * Plays random lightning flashes by writing a brightness into the _Lightning float of two
 * renderers' shared materials. While enabled the component is registered with UpdateManager. Of
 * its three update flags only the late-update flag is true, and the other two callbacks are empty.
 * Each LateUpdateMe rolls a random chance and, if no strike is running, starts a coroutine that
 * steps both lights through a fixed flicker pattern one frame at a time. The coroutine handle acts
 * as a lock so strikes never overlap, and OnDisable stops and clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class LightningEffect : MonoBehaviour, UpdaterInterface
{
    //=============================================================================================

    [SerializeField] private Renderer m_MultiplyLightRenderer;
    [SerializeField] private Renderer m_AdditiveLightRenderer;

    [SerializeField] private float m_FadeSpeed = 6.0f;

    private float m_A = 1.0f;
    private Light m_AddLight;
    private Light m_MulLight;

    //=============================================================================================
    // UpdaterInterface things
    //=============================================================================================

    public bool m_UseUpdate { get { return false; }}
    public bool m_UseFixedUpdate { get { return false; }}
    public bool m_UseLateUpdate { get { return true; }}

    //---------------------------------------------------------------------------------------------

    public void FixedUpdateMe()
    {

    }

    //---------------------------------------------------------------------------------------------

    public void UpdateMe()
    {

    }

    //=============================================================================================

    class Light
    {
        //=========================================================================================

        private Material m_Material;
        /// <summary>
        /// Looked up once for every Light, so SetFloat uses the integer ID instead of the property
        /// name on each call.
        /// </summary>
        private static int ShaderVarID = Shader.PropertyToID("_Lightning");
        public Light(Renderer renderer)
        {
            if (renderer != null)
            {
                // The shared material is used by every renderer that has it, so the flash shows on
                // all of them. A null renderer leaves m_Material null, and Update then does
                // nothing.
                m_Material = renderer.sharedMaterial;
            }
        }

        //-----------------------------------------------------------------------------------------

        public void Update(float normalizedBrightness)
        {
            if (m_Material != null)
                m_Material.SetFloat(ShaderVarID, normalizedBrightness);
        }
    }

    //=============================================================================================

    void Awake()
    {
        // Built in Awake, which runs before OnEnable registers the component, so both exist before
        // the first LateUpdateMe.
        m_AddLight = new Light(m_AdditiveLightRenderer);
        m_MulLight = new Light(m_MultiplyLightRenderer);
    }

    Coroutine routine;
    public void LateUpdateMe()
    {
        // The chance is about 0.5% per late update; at 60 frames per second that averages one
        // strike start every 200 frames, about 3.3 seconds.
        if (routine == null && Random.Range(0.0f, 1.0f) >= 0.995f)
        {
            routine = StartCoroutine(Strike());
        }
    }

    /// <summary>
    /// Each yield return null waits one frame, so the pattern 0.75, 0, 0.25, 0, 0.25, 0, pause,
    /// 0.5, 0.25, 0, pause, 0.25, 0 lasts 17 frames. Both lights always get the same value.
    /// </summary>
    IEnumerator Strike()
    {
        // intro flicker
        m_AddLight.Update(0.75f);
        m_MulLight.Update(0.75f);
        yield return null;
        m_AddLight.Update(0.0f);
        m_MulLight.Update(0.0f);
        yield return null;
        m_AddLight.Update(0.25f);
        m_MulLight.Update(0.25f);
        yield return null;
        m_AddLight.Update(0.0f);
        m_MulLight.Update(0.0f);
        yield return null;
        m_AddLight.Update(0.25f);
        m_MulLight.Update(0.25f);
        yield return null;
        m_AddLight.Update(0.0f);
        m_MulLight.Update(0.0f);

        // Five dark frames before the main flash.
        for (int i=0; i < 5; i++)
            yield return null;
        m_AddLight.Update(0.5f);
        m_MulLight.Update(0.5f);
        yield return null;
        m_AddLight.Update(0.25f);
        m_MulLight.Update(0.25f);
        yield return null;
        m_AddLight.Update(0.0f);
        m_MulLight.Update(0.0f);

        // Four dark frames before the last flicker.
        for (int i = 0; i < 4; i++)
            yield return null;
        m_AddLight.Update(0.25f);
        m_MulLight.Update(0.25f);
        yield return null;
        m_AddLight.Update(0.0f);
        m_MulLight.Update(0.0f);
        // Cleared after brightness is back to 0 (or when disabled), so the next strike can begin.
        routine = null;
    }

    //---------------------------------------------------------------------------------------------

    public void OnEnable()
    {
        UpdateManager.AddItem(this);
    }

    //---------------------------------------------------------------------------------------------

    public void OnDisable()
    {
        UpdateManager.RemoveItem(this);
        // Deactivating the object ends a running strike, so it is stopped and cleared here or no
        // strike would ever start again.
        if (routine != null)
            StopCoroutine(routine);
        routine = null;
    }

    //=============================================================================================
}	// class LightningEffect
