using UnityEngine;

/// <summary>
/// Velocity (2, 0) moves the camera 2 units right per second at any frame rate. Z never changes.
/// </summary>
public class PanCamera : MonoBehaviour {

    /* The velocity that the camera will move at, in units per second. */
    public Vector2 Velocity;

    /* This function gets called when FixedUpdate is called. */
    private void FixedUpdate() { transform.position += (Vector3) Velocity * Time.fixedDeltaTime; }
}
