/*
 * Component holding a character reference and a footing value, with no behaviour.
 */
using ElroMex;
using UnityEngine;

public class ClampFooting : MonoBehaviour
{
    public ElroMex.Character m_Character;
    public float m_Footing;
}
