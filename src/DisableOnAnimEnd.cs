using UnityEngine;

/// <summary>
/// Disables animator on the given game object after animation end frame.
/// </summary>
public class DisableOnAnimEnd : MonoBehaviour
{
    /// <summary>
    /// This is called by name from an animation event on the clip's last frame. It needs an
    /// Animator on this object.
    /// </summary>
    private void EndOfAnim()
        => GetComponent<Animator>().enabled = false;
}
