/*
 * Steers each entity that has an objective toward the objective's position by writing the x axis
 * of its joystick, then tests whether the objective is complete. On completion the ObjectiveData
 * is queued for removal, and each flag set in objective.Type adds its effect through the
 * UpdateComponent and RemoveComponent helpers. Entities that are travelling, entering or deceased
 * are skipped.
 */
namespace ElroMex
{
    using UnityEngine;
    using Unity.Mathematics;
    using Unity.Entities;
    using Unity.Collections;
    using Unity.Transforms;

    [UpdateAfter(typeof(FollowTargetSystem))]
    class FollowObjectiveSystem : ComponentSystem
    {
        struct Group
        {
            public readonly int Length;
            [ReadOnly]
            public EntityArray Entities;
            [ReadOnly]
            public ComponentDataArray<Position> PositionData;
            [ReadOnly]
            public ComponentDataArray<ObjectiveData> ObjectiveData;
            [ReadOnly]
            public ComponentDataArray<MoraleData> MoraleData;
            public ComponentDataArray<JoystickData> JoystickData;
            public SubtractiveComponent<TravelData> filter2;
            public SubtractiveComponent<EntryData> filter3;
            public SubtractiveComponent<DeceasedData> filter4;
        }

        [Inject]
        Group m_Group;

        protected override void OnUpdate()
        {
            for (int i = 0; i < m_Group.Length; i++)
            {
                var objective = m_Group.ObjectiveData[i];

                float2 dest = objective.Position;
                // Distance is measured in 2D, height included, while dir looks only at the x
                // difference.
                float distance = math.distance(dest, m_Group.PositionData[i].Value.xy);
                float dir = m_Group.ObjectiveData[i].Position.x - m_Group.PositionData[i].Value.x > 0 ? 1 : -1;

                var input = m_Group.JoystickData[i];
                // Speed grows with the square of the distance beyond 1 unit, is cut to 0 below
                // 0.15, and is clamped to 1 before being scaled by 1.334. Distance 1.3 gives 0.09
                // and stops; 1.5 gives 0.25 and a joystick of 0.334; 3 gives 4, clamped to 1, and
                // 1.334.
                var xSpeed = math.max(0f, distance - 1f);
                bool berserkOver = false;
                bool moraleOver = false;

                xSpeed *= xSpeed;

                if (xSpeed < 0.15f)
                    xSpeed = 0f;

                input.Value.x = (math.clamp(dir * xSpeed, -1, 1)) * 1.334f;
                m_Group.JoystickData[i] = input;

                // objective completion

                if (
                    (objective.Type & OBJECTIVETYPE.GOTO) != 0 && distance < objective.Distance ||
                    (objective.Type & OBJECTIVETYPE.BREAK_IF_AGGRO) != 0 && (berserkOver = EntityManager.HasComponent<TargetData>(m_Group.Entities[i])) ||
                    (objective.Type & OBJECTIVETYPE.BREAK_IF_MORALE_RESTORED) != 0 && (moraleOver = m_Group.MoraleData[i].Value >= objective.IntValue)
                   )
                {
                    // The test above short-circuits, so berserkOver and moraleOver are only
                    // assigned when their clause is reached. A GOTO that completes first leaves
                    // both false. Here IntValue is the morale threshold; below it is the spawn
                    // argument.
                    Entity objEntity = m_Group.Entities[i];

                    // Queued, so the entity stays in this group until playback; its joystick has
                    // already been written this frame.
                    PostUpdateCommands.RemoveComponent<ObjectiveData>(objEntity);

                    if (berserkOver || moraleOver)
                    {
                        RemoveComponent<TravelData>(objEntity);
                        RemoveComponent<EntryData>(objEntity);
                    }

                    // objective.Entity is the alarm to ring, not the walker. The ?. skips it when
                    // that entity has no AlarmBell.
                    if ((objective.Type & OBJECTIVETYPE.RAISE_ALARM) != 0)
                        EntityManager.GetComponentObject<AlarmBell>(objective.Entity)?.Activate(false);

                    if ((objective.Type & OBJECTIVETYPE.SPAWN_OVERHEAD) != 0)
                        EntityManager.GetComponentObject<Enemy>(objEntity)?.SpawnOverhead(objective.IntValue, true);

                    // THINK, BECOME_TERRIFIED and BECOME_ALERT all take objective.Duration, so
                    // several of these flags on one objective give each state the same length.
                    if ((objective.Type & OBJECTIVETYPE.THINK) != 0)
                        UpdateComponent(objEntity, new ThinkingData { Duration = objective.Duration });

                    if ((objective.Type & OBJECTIVETYPE.BECOME_TERRIFIED) != 0)
                        UpdateComponent(objEntity, new TerrifiedData { Duration = objective.Duration });

                    if ((objective.Type & OBJECTIVETYPE.BECOME_ALERT) != 0)
                        UpdateComponent(objEntity, new AlertStateData { Duration = objective.Duration });

                    if ((objective.Type & OBJECTIVETYPE.CLEAR_ALERT) != 0)
                        RemoveComponent<AlertStateData>(objEntity);

                    if ((objective.Type & OBJECTIVETYPE.CLEAR_TERROR) != 0)
                        RemoveComponent<TerrifiedData>(objEntity);

                    if ((objective.Type & OBJECTIVETYPE.PATROL_POSITION) != 0)
                        UpdateComponent(objEntity, new PatrolOriginData() { Value = objective.Position });
                }
            }
        }

        /// <summary>
        /// Queues a set when the entity has the component at call time and an add otherwise.
        /// </summary>
        void UpdateComponent<T>(Entity entity, T data) where T : struct, IComponentData
        {
            if (EntityManager.HasComponent<T>(entity))
                PostUpdateCommands.SetComponent(entity, data);
            else
                PostUpdateCommands.AddComponent(entity, data);
        }

        /// <summary>
        /// Queues a removal only when the component is present at the time of the call.
        /// </summary>
        void RemoveComponent<T>(Entity entity) where T : struct, IComponentData
        {
            if (EntityManager.HasComponent<T>(entity))
                PostUpdateCommands.RemoveComponent<T>(entity);
        }
    }
}
