using BeardedManStudios.Forge.Networking.Generated;
using BeardedManStudios.Forge.Networking.Unity;
using UnityEngine;

public class NetCam : NetworkCameraBehavior
{
    // oversimplified movement script,
    // just to be able to test out networking
    public float speed = 5f;
    private Camera cameraRef = null;
    /// <summary>
    /// One static slot, so with several owned cameras the last one started wins.
    /// </summary>
    static private NetCam playerCamera = null; // hacky fix to just let the other clients all move at the same speed as the client's

    protected override void NetworkStart()
    {
        base.NetworkStart();

        cameraRef = GetComponent<Camera>();

        // Forge sends changed fields at most every 100 ms.
        networkObject.UpdateInterval = 100;

        // The networkObject has already been set at the point the object is created via the NetworkManager.
        if (!networkObject.IsOwner)
        {
            cameraRef.enabled = false; // so that unlimited network cams don't manage the display!
        }
        else
            playerCamera = this;

        // copy current transforms into network
        networkObject.position = transform.position;

        // tell the networked object to start interpolating
        // from the current transform vs whatever was default
        networkObject.SnapInterpolations();
    }

    private void Update()
    {
        // Update can run before NetworkStart has set the network object or the camera.
        if(networkObject == null)
            return;
        if (cameraRef == null)
            return;

        if (!networkObject.IsOwner)
        {
            // Remote cameras only mirror the synced position. The look target pos + (pos - player)
            // turns them to face directly away from the local player's camera.
            transform.position = networkObject.position;
            if (playerCamera == null)
                return;
            transform.LookAt(transform.position + (transform.position - playerCamera.transform.position));

            return;
        }

        // A click frame handles only the click, so no movement is applied that frame.
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            if (Physics.Raycast(cameraRef.ScreenPointToRay(Input.mousePosition), out hit))
            {
                Primitive primitive = hit.transform.GetComponent<Primitive>();
                // Returning here also skips the position sync at the end of this frame.
                if (primitive == null)
                    return;

                Vector3 newPos = hit.transform.position;
                // The new block goes one unit out from the hit face, so spacing assumes unit-sized
                // primitives.
                newPos += hit.normal;

                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
                    // Read-only primitives are never destroyed; shift-clicking them does nothing.
                    if(!primitive.readOnly)
                        CubeForgeGame.Instance.DestroyPrimitive(primitive);
                }
                else
                    CubeForgeGame.Instance.CreatePrimitive(newPos);
            }
        }
        else if (Input.GetMouseButton(1))
        {
            // forward
            if (Input.GetKey(KeyCode.W))
                transform.position += transform.forward * speed * Time.deltaTime;
            // backward
            if (Input.GetKey(KeyCode.S))
                transform.position -= transform.forward * speed * Time.deltaTime;

            // left
            if (Input.GetKey(KeyCode.A))
                transform.position -= transform.right * speed * Time.deltaTime;
            // right
            if (Input.GetKey(KeyCode.D))
                transform.position += transform.right * speed * Time.deltaTime;

            // up
            if (Input.GetKey(KeyCode.Q))
                transform.position += transform.up * speed * Time.deltaTime;
            // down
            if (Input.GetKey(KeyCode.Z))
                transform.position -= transform.up * speed * Time.deltaTime;

            // rotation
            transform.Rotate(-Input.GetAxis("Mouse Y") * 2f, Input.GetAxis("Mouse X") * 2f, 0f);
            // Combined pitch and yaw build up roll, so roll is forced back to zero.
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);

            // hide cursor
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
        else if (Input.GetMouseButtonUp(1))
        {
            // unhide cursor
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        // Only the owner reaches this point; it writes every frame and Forge throttles the sends.
        networkObject.position = transform.position;
    }
}
