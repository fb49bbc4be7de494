/*
 * Defines three Unity ECS component structs for AI: a target entity, a patrol range and direction,
 * and a patrol pause timer.
 */
using System;
using Unity.Entities;
using UnityEngine;

namespace ElroMex
{
    public struct TargetData : IComponentData
    {
        public Entity Value;

        public TargetData(Entity target)
        {
            Value = target;
        }
    }

    [Serializable]
    public struct PatrolData : IComponentData
    {
        public float range;
        public float direction;

        /// <summary>
        /// Direction is 1.0 when the caller omits it.
        /// </summary>
        public PatrolData(float Range, float Direction = 1.0f)
        {
            range = Range; 
            direction = Direction;
        }
    }
    
    public struct PausePatrolData : IComponentData
    {
        public float timeRemaining;

        public PausePatrolData(float Time)
        {
            timeRemaining = Time;
        }
    }
}
