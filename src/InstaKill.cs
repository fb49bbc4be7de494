/*
 * Declares an empty MonoBehaviour with no fields or callbacks.
 */
using ElroMex;
using Unity.Collections;
using Unity.Entities;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Rendering;
using UnityEngine;

public class InstaKill : MonoBehaviour
{
}
