// Stand-in for the networking example's CubeForgeGame (global namespace): creates and destroys the example's blocks.
using BeardedManStudios.Forge.Networking.Unity;
using UnityEngine;

/// <summary>
/// The block-building example's game object. CreatePrimitive clones <see cref="PrimitivePrefab"/> (an empty
/// object named "Primitive" when unset) at the position; DestroyPrimitive destroys the block's object.
/// </summary>
public class CubeForgeGame : NetworkBehavior
{
    public GameObject PrimitivePrefab;

    public static CubeForgeGame Instance { get; set; }

    internal override void EngineAwake()
    {
        base.EngineAwake();
        if (Instance == null) Instance = this;
    }

    public void CreatePrimitive(Vector3 position)
    {
        GameObject block = PrimitivePrefab != null ? Instantiate(PrimitivePrefab, position, Quaternion.identity) : new GameObject("Primitive");
        block.transform.position = position;
    }

    public void DestroyPrimitive(MonoBehaviour primitive)
    {
        if (primitive != null) Destroy(primitive.gameObject);
    }
}
