/*
 * Exposes FireGroup shared component data as a MonoBehaviour wrapper for authoring on GameObjects.
 */
using System;
using ElroMex;
using Unity.Collections;
using Unity.Entities;
using Unity.Transforms;
using UnityEngine;
using Random = Unity.Mathematics.Random;

public class FireGroupComponent : SharedComponentDataWrapper<FireGroup>
{
}
