/*
 * Decides whether each targeting, non-berserk enemy can still see its target, checking a rotating
 * share of entities per frame. Three linecasts against terrain layers run from just above the
 * enemy to the target's feet, its collider centre and near its top. A target clear on any line
 * refreshes the last known location and resets the unseen time, and a player target is told it is
 * seen. After more than 2 seconds fully blocked, the enemy drops the target and heads for where it
 * stood.
 */
namespace ElroMex
{
    using UnityEngine;
    using Unity.Mathematics;
    using Unity.Entities;
    using Unity.Jobs;
    using Unity.Collections;
    using Unity.Transforms;

    [UpdateAfter(typeof(FollowTargetSystem))]
    class TargetInLineOfSightSystem : ComponentSystem
    {
        /// <summary>
        /// One slot suffices, since only whether a linecast hit anything matters.
        /// </summary>
        RaycastHit2D[] m_Results = new RaycastHit2D[1];

        struct Group
        {
            public readonly int Length;
            [ReadOnly]
            public EntityArray Entities;
            [ReadOnly]
            public ComponentDataArray<TargetData> TargetData;
            [ReadOnly]
            public ComponentDataArray<Position> PositionData;
            public ComponentDataArray<LastKnownTargetLocationData> LocationData;
            public ComponentDataArray<DurationUnseenData> UnseenData;
            [ReadOnly]
            public SubtractiveComponent<BerserkData> filter1;
            [ReadOnly]
            public SubtractiveComponent<DeceasedData> filter2;
        }

        [Inject]
        Group m_Group;

        FrameCounter m_Counter;
        int m_TerrainLayerMask;

        protected override void OnCreateManager(int capacity)
        {
            base.OnCreateManager(capacity);

            // Only colliders on these two layers block sight.
            m_TerrainLayerMask = LayerMask.GetMask("Default", "Foreground");

            m_Counter = new FrameCounter(10);
        }

        /// <summary>
        /// Enemy and PlayerController are returned as Character. A null result skips the target
        /// this pass without touching its unseen time.
        /// </summary>
        Character GetCharacter(Entity entity)
        {
            if (EntityManager.HasComponent<Character>(entity))
                return EntityManager.GetComponentObject<Character>(entity);
            else
            if (EntityManager.HasComponent<Enemy>(entity))
                return EntityManager.GetComponentObject<Enemy>(entity);
            else
            if (EntityManager.HasComponent<PlayerController>(entity))
                return EntityManager.GetComponentObject<PlayerController>(entity);
            else
                return null;
        }

        protected override void OnUpdate()
        {
            var throttle = m_Counter.Throttle;
            var throttledCount = m_Counter.ThrottledIncrementalCount;
            // Scaled by the throttle because each entity is checked once per throttle frames. With
            // throttle 10 and 0.016 s frames, each check adds 0.16 s, so 13 blocked checks in a
            // row pass the 2 s limit.
            float delta_time = Time.deltaTime * throttle;

            // Sets a global Physics2D flag so the linecasts ignore trigger colliders; it stays set
            // for every later query.
            Physics2D.queriesHitTriggers = false;

            for (int i = 0; i < m_Group.Length; i++)
            {
                Entity entity = m_Group.Entities[i];

                // Only entities whose index falls in this frame's slot are checked.
                if (entity.Index % throttle == throttledCount)
                {
                    Entity target_ent = m_Group.TargetData[i].Value;

                    if (EntityManager.Exists(target_ent))
                    {
                        Character target = GetCharacter(target_ent);

                        if (target == null)
                            continue;

                        Bounds bounds = target.Collider.bounds;

                        float2 pos = EntityManager.GetComponentData<Position>(target_ent).Value.xy;
                        // Rays start one unit above the enemy's position.
                        float2 rayStart = m_Group.PositionData[i].Value.xy + new float2(0f, 1f);

                        float2 frame_bottom = pos;
                        Vector2 frame_middle = bounds.center;
                        Vector2 frame_top = bounds.center + (bounds.extents.y * 0.8f * Vector3.up);

                        bool bottom = Physics2D.LinecastNonAlloc(rayStart, frame_bottom, m_Results, m_TerrainLayerMask) > 0;
                        bool middle = Physics2D.LinecastNonAlloc(rayStart, frame_middle, m_Results, m_TerrainLayerMask) > 0;
                        bool top = Physics2D.LinecastNonAlloc(rayStart, frame_top, m_Results, m_TerrainLayerMask) > 0;

                        if (!(middle && top && bottom))
                        {
                            LastKnownTargetLocationData prev = m_Group.LocationData[i];

                            // A target that has not moved keeps the direction it was last heading.
                            m_Group.LocationData[i] = new LastKnownTargetLocationData()
                            {
                                Position = pos,
                                Direction = math.all(pos - prev.Position == 0f) ? prev.Direction : math.normalize(pos - prev.Position),
                                Location = EntityManager.GetComponentData<LocationData>(target_ent)
                            };

                            // Unseen time restarts at every sighting, so the 2 s limit needs
                            // continuous blocking.
                            m_Group.UnseenData[i] = new DurationUnseenData() { Value = 0f };

                            if (EntityManager.HasComponent<PlayerController>(target_ent))
                            {
                                var player = EntityManager.GetComponentObject<PlayerController>(target_ent);

                                player.InLineOfSight();
                            }
                        }
                        else
                        {
                            DurationUnseenData value = m_Group.UnseenData[i];

                            value.Value += delta_time;

                            m_Group.UnseenData[i] = value;

                            // pos is the target's position on this check, which becomes the place
                            // to go to.
                            if (value.Value > 2f)
                            {
                                PostUpdateCommands.RemoveComponent<TargetData>(entity);

                                // A PROGRESSIVE objective is replaced; any other objective is kept
                                // and the enemy only loses its target; an entity without one gets
                                // a new objective. BREAK_IF_AGGRO lets FollowObjectiveSystem end
                                // that objective as soon as a TargetData returns.
                                if (EntityManager.HasComponent<ObjectiveData>(entity))
                                {
                                    if (EntityManager.GetComponentData<ObjectiveData>(entity).Type.HasFlag(OBJECTIVETYPE.PROGRESSIVE))
                                    {
                                        PostUpdateCommands.SetComponent(entity, new ObjectiveData
                                            {             
                                                Distance = 2f,
                                                Location = EntityManager.GetComponentData<LocationData>(target_ent),
                                                Position = pos,
                                                Type = OBJECTIVETYPE.GOTO | OBJECTIVETYPE.BREAK_IF_AGGRO | OBJECTIVETYPE.PROGRESSIVE
                                            });
                                    }
                                }
                                else
                                {
                                    PostUpdateCommands.AddComponent(entity, new ObjectiveData
                                        {
                                            Distance = 2f,
                                            Location = EntityManager.GetComponentData<LocationData>(target_ent),
                                            Position = pos,
                                            Type = OBJECTIVETYPE.GOTO | OBJECTIVETYPE.BREAK_IF_AGGRO | OBJECTIVETYPE.PROGRESSIVE
                                        });
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
