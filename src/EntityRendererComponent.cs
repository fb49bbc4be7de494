/*
 * Exposes EntityInstanceRenderer shared component data as a wrapper component that can be added to
 * GameObjects.
 */
using ElroMex;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Rendering;
using Unity.Transforms;
using UnityEngine;
using UnityEngine.Rendering;

public class EntityRendererComponent : SharedComponentDataWrapper<EntityInstanceRenderer>
{

}
