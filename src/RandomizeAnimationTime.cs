/*
 * Starts the named state on layer 0 at a random normalized time, so copies of the animation play
 * out of sync.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class RandomizeAnimationTime : MonoBehaviour
{
    private Animator m_Animator;
    [SerializeField] private string m_StateName;

    void Start()
    {
        m_Animator = GetComponent<Animator>();
        m_Animator.Play(m_StateName, 0, Random.Range(0f, 1f));
    }
}
