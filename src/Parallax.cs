/*
 * Each late update, via UpdateManager, moves this background to the target's X and part way to its
 * Y, and scrolls its material's _MainTex offset from a blend of X positions plus a steady drift.
 */
using UnityEngine;

public class Parallax : MonoBehaviour, UpdaterInterface
{
    [Range(0f, 1f)]
    public float xBias;
    [Range(0f, 1f)]
    public float yBias;
    public float xPerSecond;
    public Transform target;
    public int sort_order;

    private float xPosition;
    private Vector3 position;
    private Renderer renderer;
    private Material material;

    public bool m_UseUpdate { get { return false; } }
    public bool m_UseFixedUpdate { get { return false; } }
    public bool m_UseLateUpdate { get { return true; } }

    void OnEnable()
    {
        // The anchor position is captured on each enable, so re-enabling resets it to wherever the
        // object then sits.
        position = transform.position;
        renderer = GetComponent<Renderer>();
        renderer.sortingOrder = sort_order;
        material = renderer.material;

        UpdateManager.AddItem(this);
    }

    private void OnDisable()
    {
        UpdateManager.RemoveItem(this);
    }

    public void LateUpdateMe()
    {
        // yBias 0 keeps the starting height, 1 follows the target's height fully.
        transform.position = new Vector3(target.position.x, Mathf.Lerp(position.y, target.position.y, yBias), position.z);

        // Drift accumulates without bound: xPerSecond 10 adds 0.1 to the offset per second.
        this.xPosition += this.xPerSecond / 100 * Time.deltaTime;
        // xBias 1 pins the blend to the starting X, 0 uses the target's X; dividing by the X scale
        // turns world distance into texture repeats.
        material.SetTextureOffset("_MainTex", new Vector2(Mathf.Lerp(position.x, target.position.x, 1 - xBias) / transform.localScale.x + this.xPosition, 0));
    }

    public void UpdateMe() { }

    public void FixedUpdateMe() { }
}
