/*
 * Shared ECS component that assigns a TEAM to entities, with a wrapper component for adding it
 * from the inspector.
 */
using System;
using Unity.Entities;

namespace ElroMex
{ 
    [Serializable]
    public struct TeamData : ISharedComponentData
    {
        public TEAM Value;
        public TeamData(TEAM team) => Value = team;
    }

    public class TeamComponent : SharedComponentDataWrapper<TeamData>
    {
    }
}
