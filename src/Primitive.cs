/*
 * Holds a single readOnly flag and has no behaviour of its own.
 */
using ElroMex;
using UnityEngine;

public class Primitive : MonoBehaviour
{
    public bool readOnly = false;
}
