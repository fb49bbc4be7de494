/*
 * At startup, resizes every listed render texture to DefaultHeight rows with a width matching the
 * screen's aspect ratio, and raises pixel-perfect zoom to 2 on some tall screens.
 */
using Unity.Mathematics;
using UnityEngine;

public class AspectCorrection : MonoBehaviour
{
    public RenderTexture[] RenderTextures;
    public int DefaultHeight = 1080;

    private void Awake()
    {
        Camera camera = GetComponent<Camera>();
        bool isEnabled = camera.enabled;
        camera.enabled = false;

        double aspect = (double)Screen.width / Screen.height;
        // E.g. a 1920x1200 screen gives aspect 1.6, so width = round(1.6 * 1080) = 1728.
        int newWidth = (int)math.round(aspect*DefaultHeight);

        for (int i = 0; i < RenderTextures.Length; i++)
        {
            RenderTextures[i].Release();
            RenderTextures[i].width = newWidth;
            RenderTextures[i].height = DefaultHeight;
        }

        // A 1440-pixel height passes (1440 % 540 = 360, 1440 % 720 = 0); 2160 does not, being a
        // multiple of 540.
        if (Screen.height > 1080 && Screen.height % 540 != 0 && Screen.height % 720 == 0)
        {
            var pixelPerfectCamera = GetComponentInParent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DPixelPerfect>();
            if (pixelPerfectCamera != null && pixelPerfectCamera.Zoom < 2)
                pixelPerfectCamera.Zoom = 2;
        }

        camera.enabled = isEnabled;
    }
}
