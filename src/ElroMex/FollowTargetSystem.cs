/*
 * Steers enemies that have a target. It drops dead or missing targets and now and then retargets
 * to a living foe standing between the enemy and its target. Otherwise it sets the joystick x so
 * the enemy approaches or backs off to its stance distance. It runs before CombatTargetSystem, so
 * on a frame when an attack fires, that system's joystick write replaces this one. The retarget
 * scan reads StackingSystem.EntityMap, keyed by rounded tile, and is rationed per frame through
 * the frame counter.
 */
using System;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;
using Unity.Transforms;


namespace ElroMex
{
    [UpdateBefore(typeof(CombatTargetSystem))]
    class FollowTargetSystem : ComponentSystem
    {
        /// <summary>
        /// Enemies with a target that are not travelling, entering or dead; a minion returning to its
        /// master chases the master here.
        /// </summary>
        struct CombatGroup
        {
            public readonly int Length;
            [ReadOnly] public EntityArray Entities;
            [ReadOnly] public ComponentDataArray<TargetData> TargetData;
            [ReadOnly] public ComponentDataArray<Position> PositionData;
            [ReadOnly] public SharedComponentDataArray<TeamData> TeamData;

            public ComponentDataArray<JoystickData> JoystickData;
            public ComponentArray<Enemy> EnemyData;

            public SubtractiveComponent<TravelData> filter2;
            public SubtractiveComponent<EntryData> filter3;
            public SubtractiveComponent<DeceasedData> filter4;
        }

        [Inject] CombatGroup m_CombatGroup;
        FrameCounter m_Counter;
        protected override void OnCreateManager(int capacity)
        {
            base.OnCreateManager(capacity);
            // The counter is built with 30; its Throttle and ThrottledIncrementalCount decide
            // which entities run the tile scan in a given frame.
            m_Counter = new FrameCounter(30);
        }

        /// <summary>
        /// Updates an existing pause or adds a new one, so the entity ends up with a single
        /// PausePatrolData holding the given time.
        /// </summary>
        void PausePatrol(Entity e, float time)
        {
            if (EntityManager.HasComponent<PausePatrolData>(e))
                PostUpdateCommands.SetComponent(e, new PausePatrolData(time));
            else
                PostUpdateCommands.AddComponent(e, new PausePatrolData(time));
        }

        protected override void OnUpdate()
        {
            int throttle = m_Counter.Throttle;
            int incremental = m_Counter.ThrottledIncrementalCount;
            NativeMultiMap<int2, Entity> stackMap = StackingSystem.EntityMap;

            for (int i = 0; i < m_CombatGroup.Length; ++i)
            {
                Entity entity = m_CombatGroup.Entities[i];
                Entity targetEntity = m_CombatGroup.TargetData[i].Value;
                Enemy e = m_CombatGroup.EnemyData[i];

                // A missing or dead target clears the shuffle and mirror flags, drops the target
                // and pauses patrol for 3 seconds. The removal is deferred, so the entity is
                // skipped rather than steered this frame.
                if (!EntityManager.Exists(targetEntity))
                {
                    e.Shuffle = false;
                    e.Mirror = false;
                    PostUpdateCommands.RemoveComponent<TargetData>(entity);
                    PausePatrol(entity, 3f);
                    continue;
                }
                CharacterData targetCharacterData = EntityManager.GetComponentData<CharacterData>(targetEntity);
                if (targetCharacterData.health <= 0f)
                {
                    e.Shuffle = false;
                    e.Mirror = false;
                    PostUpdateCommands.RemoveComponent<TargetData>(entity);
                    PausePatrol(entity, 3f);
                    continue;
                }

                Position position = EntityManager.GetComponentData<Position>(targetEntity);
                float2 targetPosition = position.Value.xy;
                position = m_CombatGroup.PositionData[i];
                float2 combatPosition = position.Value.xy;
                int2 combatTile;
                int2 targetTile;

                // Only entities whose index modulo Throttle equals this frame's count run the
                // scan, and the scan is skipped when the stack map reports no buckets.
                if (incremental == entity.Index % throttle && stackMap.bucketCount > 0)
                {
                    TEAM team = m_CombatGroup.TeamData[i].Value;
                    // Positions are rounded to whole tiles. Example: a combat position of (1.6,
                    // 2.2) becomes tile (2, 2).
                    combatTile = (int2)math.round(combatPosition);
                    targetTile = (int2)math.round(targetPosition);

                    if (combatTile.x != targetTile.x)
                    {
                        int diff = targetTile.x - combatTile.x;
                        // diff is nonzero here, so this yields 1 or -1. Example: combat tile x 2
                        // and target tile x 5 give diff 3, and the loop probes x 2, 3 and 4 on the
                        // combat row; the target's own tile is never probed.
                        int increment = math.abs(diff) / diff;
                        Entity newTarget = targetEntity;
                        for (int xProbe = combatTile.x; xProbe != targetTile.x;
                            xProbe += increment)
                        {
                            bool found = false;
                            List<Entity> values;
                            if (stackMap.GetValues(new int2(xProbe, combatTile.y), out values))
                            {
                                for (int stackIndex = 0; stackIndex < values.Count; ++stackIndex)
                                {
                                    Entity stackedEntity = values[stackIndex];
                                    TEAM enemyTeam = EntityManager
                                        .GetSharedComponentData<TeamData>(stackedEntity).Value;
                                    // Same-team entries are skipped, including the scanning entity
                                    // itself on its own tile; the first living foe found wins and
                                    // ends the scan.
                                    if (enemyTeam == team)
                                        continue;
                                    if (EntityManager.GetComponentData<CharacterData>(values[stackIndex])
                                        .health > 0f)
                                    {
                                        newTarget = stackedEntity;
                                        found = true;
                                        break;
                                    }
                                }
                            }

                            if (found)
                                break;
                        }
                        if (newTarget != targetEntity)
                        {
                            PostUpdateCommands.SetComponent(entity,
                                new TargetData {
                                    Value = newTarget
                                });
                            // After a retarget, steering waits for the next frame, when the new
                            // TargetData is in place.
                            continue;
                        }
                    }
                }

                Character targetCharacter;
                if (!EntityManager.HasComponent<PlayerController>(targetEntity))
                {
                    targetCharacter = EntityManager.GetComponentObject<Enemy>(targetEntity);
                }
                else
                {
                    targetCharacter = EntityManager.GetComponentObject<PlayerController>(targetEntity);
                }

                float targetCombatSize = targetCharacter.CombatSize;
                JoystickData jd = m_CombatGroup.JoystickData[i];
                float attackRange = e.StanceOffset + targetCombatSize;
                bool canRetreat = e.CanRetreat;

                Vector2 targetVelocity = targetCharacter.Velocity;
                // Halving y on both points makes vertical gaps count half. Example: a gap of 3
                // across and 4 down measures sqrt(9 + 4), about 3.6.
                combatPosition.y /= 2f;
                targetPosition.y /= 2f;

                // Targets moving faster than 2 in x are led by their whole x velocity; slower ones
                // are aimed at directly.
                if (math.abs(targetVelocity.x) > 2f)
                    targetPosition.x += targetVelocity.x;

                float distance = math.distance(combatPosition, targetPosition); 
                float flip = targetPosition.x - combatPosition.x > 0 ? 1 : -1;
                // A positive value means too far and a negative one too close. Example:
                // attackRange 1.5 and distance 1 give -0.5; with retreat allowed the stick pushes
                // away at half strength, otherwise the lower bound of 0 leaves it still.
                float stickStrength = math.clamp(distance - attackRange,
                    !canRetreat ? 0f : -1f, 
                    1f);

                float moveValue = flip * stickStrength;
                // A moveValue of zero counts as -1 here.
                float sign = moveValue > 0 ? 1f : -1f;

                // Shuffling holds while within combat distance plus shuffle distance plus
                // attackRange, unless m_NoRetreat is set.
                bool shuffle = !e.m_NoRetreat && distance <
                    e.m_CombatDistance + e.m_ShuffleDistance + attackRange;

                // Mirror is set when shuffling and the stick does not point toward the target.
                // Example: flip 1 with moveValue -0.5 gives sign -1, so mirror is true.
                bool mirror = shuffle && 
                    !(sign == flip);

                e.Shuffle = shuffle;
                e.Mirror = mirror;
                
                jd.Value.x = moveValue;
                m_CombatGroup.JoystickData[i] = jd;
            }
        }
    }
}
