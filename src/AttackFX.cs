using UnityEngine;

/* This is an asset that holds the effects of an attack in an array. */
[CreateAssetMenu]
public class AttackFX : ScriptableObject {
    public GameObject[] Effects;
    /// <summary>
    /// Each asset stores its own value, set by hand in the Inspector.
    /// </summary>
    public int uniqueID;
}
