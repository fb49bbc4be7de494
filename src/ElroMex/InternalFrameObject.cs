/*
 * ScriptableObject asset that holds a serialized array of HitboxManager.InternalFrameData, visible
 * only within its assembly.
 */
using System;
using Unity.Entities;
using Unity.Mathematics;

using UnityEngine;
using UnityEngine.Profiling;

using Debug = UnityEngine.Debug;

using static UnityEngine.Object;

namespace ElroMex
{
    internal class InternalFrameObject : ScriptableObject
    {
        [SerializeField] internal HitboxManager.InternalFrameData[] data;
    }
}
