using UnityEngine;
using System;

// example of how to call Unity event from a specific frame
// Attached to same game object as a animator, or its parent (for prefabs, so the prefab can be used as an rig i.e. brain)
public class ScriptableAnimationAction : MonoBehaviour
{
    /// <summary>
    /// Until this is assigned, animation events calling InvokeAction do nothing.
    /// </summary>
    public Action Action { get; set; }
    // make sure to not include any arguments in your function 
    private void InvokeAction()
    {
        Action?.Invoke();
    }
}
