using UnityEngine;

public class CameraQualitySettings : MonoBehaviour
{
    /// <summary>
    /// The layers that shoud be visible at high quality.
    /// Runs on the master camera (Camera with post processing)
    /// </summary>
    public LayerMask HighQualityLayers;
    /// <summary>
    /// The layers that shoud be visible at low quality.
    /// Runs on the master camera (Camera with post processing)
    /// </summary>
    public LayerMask LowQualityLayers;

    /// <summary>
    /// The child cameras that will render blur (auto enabled if adv lighting)
    /// </summary>
    public GameObject[] ChildCameras;

    /// <summary>
    /// Reapplied on each enable. Call UpdateSetting again after Settings.AdvancedLighting changes.
    /// </summary>
    private void OnEnable() => UpdateSetting();

    public void UpdateSetting()
    {
        // Low quality hides the blur cameras and renders only LowQualityLayers on this object's
        // Camera.
        if (!MainMenu.Settings.AdvancedLighting)
        {
            // disable cameras
            for (int i = 0; i < ChildCameras.Length; ++i)
            {
                ChildCameras[i].SetActive(false);
            }
            // change layer
            GetComponent<Camera>().cullingMask = LowQualityLayers.value;
        }
        else
        {
            GetComponent<Camera>().cullingMask = HighQualityLayers.value;
            for (int i = 0; i < ChildCameras.Length; ++i)
            {
                // Only inactive cameras are switched on, so active ones are left as they are.
                if(!ChildCameras[i].activeSelf)
                    ChildCameras[i].SetActive(true);
            }
        }
    }
}
