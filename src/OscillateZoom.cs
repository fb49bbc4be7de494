/*
 * Sizes a render texture to the screen and scales a transform between 1 and 2 as |sin(t/4)|+1.
 */
using UnityEngine;

public class OscillateZoom : MonoBehaviour
{
    public RenderTexture m_Texture;
    public Transform m_Transform;

    private float time;

    private void Awake()
    {
        m_Texture.width = Screen.width;
        m_Texture.height = Screen.height;
    }

    void Update()
    {
        // The scale repeats every 4π (about 12.6) seconds. For example, at t = 2π it is sin(π/2)+1
        // = 2.
        var scale = Mathf.Abs(Mathf.Sin(time / 4)) + 1;
        time += Time.deltaTime;
        m_Transform.localScale = new Vector3(scale, scale, scale);
    }
}
