/*
 * Declares two component-data wrappers for line-of-sight data and a PlayerController that adds
 * nothing to ElroMex.Character.
 */
using ElroMex;
using Com.LuisPedroFonseca.ProCamera2D;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Rendering;
using UnityEngine;
using UnityEngine.UI;

public class LoSTargetMeshComponent : SharedComponentDataWrapper<LoSRenderData> { }

public class SimpleLineOfSightComponent : ComponentDataWrapper<SimpleLineOfSightData> { }

public class PlayerController : ElroMex.Character
{

}
