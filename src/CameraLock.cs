using UnityEngine;

/// <summary>
/// Only Y is clamped. If MinimumYPosition exceeds MaximumYPosition, the camera always sits at
/// MaximumYPosition.
/// </summary>
public class CameraLock : MonoBehaviour {

    /* The maximum height that the camera can go to. */
    public float MaximumYPosition;

    /* The minimum height that the camera can go to. */
    public float MinimumYPosition;

    /* This function updates the camera position every frame. */
    private void Update() { transform.position = new Vector3(transform.position.x, Mathf.Min(MaximumYPosition, Mathf.Max(MinimumYPosition, transform.position.y)), transform.position.z); }
}
