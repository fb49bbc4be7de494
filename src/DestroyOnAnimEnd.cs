/*
 * Destroys the whole GameObject when EndOfAnim is invoked, such as by an animation event naming
 * it.
 */
using UnityEngine;

public class DestroyOnAnimEnd : MonoBehaviour
{
    void EndOfAnim()
    {
        Destroy(gameObject);
    }
}
