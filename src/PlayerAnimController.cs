/*
 * Relays attack start and end calls to the player controller found on this object or a parent,
 * cached once in Awake.
 */
using UnityEngine;

public class PlayerAnimController : MonoBehaviour
{
    ElroMex.PlayerController m_Player;       //Player reference

    void Awake()
    {
        // Set player reference.
        m_Player = GetComponentInParent<ElroMex.PlayerController>();
    }

    public void AttackStart()
    {
        // m_Player stays null if no controller exists up the hierarchy.
        m_Player.AttackStart();
    }

    public void AttackEnd()
    {
        m_Player.AttackEnd();
    }
}
