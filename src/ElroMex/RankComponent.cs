/*
 * Wraps RankData as an ECS component that can be authored on a GameObject.
 */
using Unity.Entities;
using UnityEngine;

namespace ElroMex
{
    public class RankComponent : ComponentDataWrapper<RankData>
    {
    }
}
