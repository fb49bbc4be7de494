/*
 * Exposes PatrolData as a component, with ExecuteInEditMode making it also run in the editor.
 */
using UnityEngine;
using Unity.Entities;
using ElroMex;

[ExecuteInEditMode]
public class PatrolComponent : ComponentDataWrapper<PatrolData> { }
