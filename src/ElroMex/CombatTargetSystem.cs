/*
 * Picks attacks for grounded enemies whose target is in range, and counts down the attack
 * cooldowns that gate them. Each frame, existing CooldownData timers are advanced and removed once
 * expired. Then each FireGroup value in use filters the combat query, and volley groups are
 * skipped until enough members qualify. Each remaining enemy picks a random attack whose distance
 * window fits. A chosen attack ORs its input flag into InputData, nudges the joystick toward the
 * target and adds CooldownData, which drops the entity out of the combat query until that cooldown
 * runs out.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;

namespace ElroMex
{
    class CombatTargetSystem : ComponentSystem
    {
        /// <summary>
        /// Holds every entity with CooldownData that is not marked deceased; these timers are
        /// ticked at the start of OnUpdate.
        /// </summary>
        [Inject] CooldownGroup m_CooldownGroup;
        ComponentGroup m_CombatGroup;
        List<FireGroup> m_FireGroupFilter;

        /// <summary>
        /// Scratch list reused for every enemy and cleared after each one, so candidates never
        /// carry over from the previous enemy.
        /// </summary>
        List<AttackData> availableAttacks = new List<AttackData>(12);

        protected override void OnCreateManager(int capacity)
        {
            // The subtractive types exclude entities that are cooling down, travelling, entering
            // or dead; the cooldown exclusion is what spaces out attacks.
            m_CombatGroup = GetComponentGroup(
                ComponentType.ReadOnly<TargetData>(),
                ComponentType.ReadOnly<Position>(),
                ComponentType.ReadOnly<MovelistData>(),
                ComponentType.ReadOnly<FireGroup>(),
                typeof(InputData),
                typeof(JoystickData),
                typeof(Enemy),
                ComponentType.Subtractive<CooldownData>(),
                ComponentType.Subtractive<TravelData>(),
                ComponentType.Subtractive<EntryData>(),
                ComponentType.Subtractive<DeceasedData>());

            m_FireGroupFilter = new List<FireGroup>(32);
        }

        protected override void OnUpdate()
        {
            float deltaTime = Time.deltaTime;

            // Handle Cooldown
            for (int i = 0; i < m_CooldownGroup.Length; ++i)
            {
                CooldownData cd = m_CooldownGroup.CooldownData[i];
                cd.timeElapsed += deltaTime;
                // Expired timers are removed through the command buffer, and the continue skips
                // writing back a timer whose component is going away. Example: duration 1, elapsed
                // 0.99 and delta 0.02 give 1.01, so the cooldown ends this frame.
                if (cd.timeElapsed >= cd.cooldownDuration)
                {
                    PostUpdateCommands.RemoveComponent<CooldownData>(m_CooldownGroup.Entities[i]);
                    continue;
                }
                m_CooldownGroup.CooldownData[i] = cd;
            }

            // Larger groups means the amount of enemies in a single attack wave
            m_FireGroupFilter.Clear();
            // Fills the list with every distinct FireGroup value, so each fire group is processed
            // as its own filtered batch.
            EntityManager.GetAllUniqueSharedComponentDatas(m_FireGroupFilter);
            for (int group = 0; group < m_FireGroupFilter.Count; ++group)
            {
                FireGroup fg = m_FireGroupFilter[group];
                m_CombatGroup.SetFilter(fg);
                
                // Counts only entities with this FireGroup value that also pass the subtractive
                // filters, that is, those ready to attack now.
                int length = m_CombatGroup.CalculateLength();
                // If a group isn't big enough skip
                if (fg.type == FireGroupType.VOLLEY && (length < fg.length))
                {
                    continue;
                }

                EntityArray entities = m_CombatGroup.GetEntityArray();
                ComponentArray<Enemy> enemies = m_CombatGroup.GetComponentArray<Enemy>();
                ComponentDataArray<TargetData> targets = m_CombatGroup.GetComponentDataArray<TargetData>();
                SharedComponentDataArray<MovelistData> movelists = m_CombatGroup.GetSharedComponentDataArray<MovelistData>();
                ComponentDataArray<Position> positions = m_CombatGroup.GetComponentDataArray<Position>();
                ComponentDataArray<InputData> inputs = m_CombatGroup.GetComponentDataArray<InputData>();
                ComponentDataArray<JoystickData> jds = m_CombatGroup.GetComponentDataArray<JoystickData>();

                for (int i = 0; i < length; ++i)
                {
                    Enemy e = enemies[i];
                    if (!e.m_Grounded)
                        continue;
                    Entity targetEntity = targets[i].Value;

                    Character targetCharacter;
                    if (!EntityManager.HasComponent<PlayerController>(targetEntity))
                    {
                        targetCharacter = EntityManager.GetComponentObject<Enemy>(targetEntity);
                    }
                    else
                    {
                        targetCharacter = EntityManager.GetComponentObject<PlayerController>(targetEntity);
                    }

                    Position pos = EntityManager.GetComponentData<Position>(targetEntity);
                    // Leads the target along x by 0.6 of its horizontal velocity. Example: a
                    // target at x 3 moving at 5 gives x 6; from x 0 with CombatSize 1, the
                    // distance below is 5 and flip is 1.
                    float3 targetPosition = pos.Value +
                        new float3(targetCharacter.Velocity.x * 0.6f, 0f, 0f);
                    float targetSize = targetCharacter.CombatSize;

                    AttackData[] attacks = movelists[i].Values;

                    float3 myPos = positions[i].Value;

                    // Distance is measured to the edge of the target, so attack windows do not
                    // depend on the target's size.
                    float distance = math.distance(myPos.xy, targetPosition.xy) - targetSize;

                    float flip = targetPosition.x - myPos.x > 0f ? 1f : -1f;

                    // Keeps attacks whose inclusive min and max distances bracket the distance;
                    // with distance 5, a window of 4 to 6 qualifies and one of 6 to 8 does not.
                    availableAttacks.AddRange(attacks.Where(data => distance >= data.minDistance &&
                        distance <= data.maxDistance));

                    if (availableAttacks.Count > 0)
                    {
                        InputData id = inputs[i];
                        JoystickData jd = jds[i];
                        // The int overload excludes the upper bound, so the index is always valid
                        // for the list.
                        int moveIndex = UnityEngine.Random.Range(0, availableAttacks.Count);
                        AttackData at = availableAttacks[moveIndex];

                        PostUpdateCommands.AddComponent(entities[i], new CooldownData {
                            cooldownDuration = UnityEngine.Random.Range(at.minCooldown, at.maxCooldown)
                        });
                        // Adds to the existing flags rather than replacing them;
                        // VirtualInputSystem delivers the flags and clears them.
                        id.Value |= at.input;

                        // Quarter-strength step toward the target. This system runs after
                        // FollowTargetSystem, so this value overwrites its joystick x for the
                        // frame.
                        jd.Value.x = flip * 0.25f;

                        inputs[i] = id;
                        jds[i] = jd;

                    }

                    availableAttacks.Clear();
                }
            }

            
            // Clears the FireGroup filter so the query is not left restricted to the last group
            // value.
            m_CombatGroup.ResetFilter();
        }

        struct CooldownGroup
        {
            public readonly int Length;
            [ReadOnly] public EntityArray Entities;
            public ComponentDataArray<CooldownData> CooldownData;
            public SubtractiveComponent<DeceasedData> filter1;
        }
    }
}
