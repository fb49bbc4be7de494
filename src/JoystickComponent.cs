/*
 * Exposes the JoystickData entity component as an attachable GameObject component.
 */
using ElroMex;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;

public class JoystickComponent : ComponentDataWrapper<JoystickData> { }
