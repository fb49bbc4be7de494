/*
 * Component system that makes entities walk back and forth along x around a remembered origin.
 * Each update first queues a PatrolOriginData for new patrollers, taken from their current xy; it
 * is applied after the update. Patrollers with no target, pause or objective then steer their
 * joystick toward the current end of the route, turning around and queueing a random pause once
 * past it. Finally, pause timers count down, and each pause is removed when its time runs out. The
 * system runs after CombatTargetSystem.
 */
using Unity.Entities;
using Unity.Transforms;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;

namespace ElroMex
{
    [UpdateAfter(typeof(CombatTargetSystem))]
    class PatrolSystem : ComponentSystem
    {
        struct InitGroup //Assign origin
        {
            public readonly int Length;

            [ReadOnly] public EntityArray Entities;
            public ComponentDataArray<PatrolData> PatrolData;
            [ReadOnly] public ComponentDataArray<Position> PositionData;
            [ReadOnly] public SubtractiveComponent<PatrolOriginData> filter1;
        }

        struct Group
        {
            public readonly int Length;

            [ReadOnly] public EntityArray Entities;
            public ComponentDataArray<PatrolData> PatrolData;
            public ComponentDataArray<JoystickData> JoystickData;
            public ComponentDataArray<InputData> InputData;
            [ReadOnly] public SharedComponentDataArray<TeamData> TeamData;
            [ReadOnly] public ComponentDataArray<Position> PositionData;
            [ReadOnly] public ComponentDataArray<PatrolOriginData> OriginData;
            [ReadOnly] public SubtractiveComponent<TargetData> filter1;
            [ReadOnly] public SubtractiveComponent<PausePatrolData> filter2;
            [ReadOnly] public SubtractiveComponent<ObjectiveData> filter3;
        }

        struct CountdownGroup
        {
            public readonly int Length;

            [ReadOnly] public EntityArray Entities;
            public ComponentDataArray<PausePatrolData> Data;
        }

        [Inject] InitGroup m_InitGroup;
        [Inject] Group m_Group;
        [Inject] CountdownGroup m_CountdownGroup;

        protected override void OnCreateManager(int capacity)
        {

        }

        protected override void OnUpdate()
        {
            float deltaTime = Time.deltaTime;

            for(int i = 0; i < m_InitGroup.Length; ++i)
            {
                PostUpdateCommands.AddComponent(m_InitGroup.Entities[i], new PatrolOriginData()
                {
                    Value = m_InitGroup.PositionData[i].Value.xy
                });
            }

            for (int i = 0; i < m_Group.Length; ++i)
            {
                float3 currentPosition = m_Group.PositionData[i].Value;
                float2 origin = m_Group.OriginData[i].Value;
                PatrolData data = m_Group.PatrolData[i];

                float distance = math.distance(currentPosition.xy, origin);
                // Positive when the entity is on the side of the origin it is heading toward, that
                // is, moving away from the origin.
                float offsetAlongDirection = math.dot(new float2(data.direction, 0.0f), currentPosition.xy - origin);

                Rect bounds = new Rect(new Vector2(currentPosition.x - 2.0f, currentPosition.y - 1.0f), new Vector2(4.0f, 2.0f));

                Entity nearestObjective = Entity.Null;
                bool nearestObjectiveFound = false;

                JoystickData joystickData = m_Group.JoystickData[i];

                // check to see if they're past patrol range
                if (offsetAlongDirection > 0 && distance > data.range / 2f)
                {
                    data.direction *= -1.0f;
                    joystickData.Value.x = 0f;
                    PostUpdateCommands.AddComponent(m_Group.Entities[i], new PausePatrolData(UnityEngine.Random.Range(0.5f, 5.0f)));
                }
                else
                {
                    // pathfind to end of patrol
                    joystickData.Value.x = data.direction * math.clamp(data.range / 2f - distance, 0.75f, 1f);
                }

                // Both values are struct copies, so they must be written back for the changes to
                // persist.
                m_Group.PatrolData[i] = data;
                m_Group.JoystickData[i] = joystickData;
            }

            for (int i = 0; i < m_CountdownGroup.Length; ++i)
            {
                PausePatrolData data = m_CountdownGroup.Data[i];
                data.timeRemaining -= deltaTime;

                // Removal is queued and applied after the update.
                if (data.timeRemaining <= 0.0f)
                {
                    PostUpdateCommands.RemoveComponent<PausePatrolData>(m_CountdownGroup.Entities[i]);
                }
                else
                    m_CountdownGroup.Data[i] = data;
            }
        }
    }
}
