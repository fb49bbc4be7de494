/*
 * Provides a single orthographic camera that renders a chosen square of the world into a given
 * RenderTexture on demand. Awake configures the camera and registers the instance. Callers then
 * use one of the Snapshot overloads to position, size and render it.
 */
using UnityEngine;
using UnityEngine.UI;

public class OccluderCamera : MonoBehaviour
{

    private Camera m_Camera;
    public static OccluderCamera Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// The camera is disabled so it never renders on its own; it draws only when Snapshot calls
    /// Render. It clears to fully transparent black so uncovered pixels stay empty.
    /// </summary>
    private void Awake()
    {
        m_Camera = GetComponent<Camera>();
        m_Camera.orthographic = true;
        m_Camera.clearFlags = CameraClearFlags.Color;
        m_Camera.backgroundColor = new Color(0, 0, 0, 0);
        m_Camera.enabled = false;

        Instance = this;
    }

    /// <summary>
    /// Orthographic size is half the vertical view, so halving the size makes the view span that
    /// many world units: a size of 4 gives orthographicSize 2, which covers 4 units tall. The
    /// camera keeps its own z so its depth distance to the scene is unchanged, and rotation is
    /// reset to identity.
    /// </summary>
    public void Snapshot(RenderTexture target, Vector3 position, float size)
    {
        m_Camera.orthographicSize = Mathf.Abs(size) / 2;
        transform.position = new Vector3(position.x, position.y, transform.position.z);
        transform.rotation = Quaternion.identity;
        m_Camera.targetTexture = target;
        m_Camera.Render();
    }
    /// <summary>
    /// The parameter shadows the component's own transform, hence the explicit this.transform.
    /// Unlike the Vector3 overload, this one copies the given object's rotation so the snapshot
    /// lines up with it.
    /// </summary>
    public void Snapshot(RenderTexture target, Transform transform, float size)
    {
        m_Camera.orthographicSize = Mathf.Abs(size) / 2;
        this.transform.position = new Vector3(transform.position.x, transform.position.y, this.transform.position.z);
        this.transform.rotation = transform.rotation;
        m_Camera.targetTexture = target;
        m_Camera.Render();
    }
}
