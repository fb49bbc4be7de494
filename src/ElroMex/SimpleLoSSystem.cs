/*
 * Picks a target for each non-berserk enemy by simple 2D sight checks and for each berserk
 * character by nearest distance, and makes enemies react to dead bodies on their own team. Each
 * frame it walks the three teams, filtering the shared target group to one team per pass. In each
 * pass berserk characters take the nearest living member of another team, and a throttled subset
 * of viewers either inspects dead teammates or looks for living opponents. Best targets gather in
 * m_Index and m_Data across all passes, suspicion from disguised targets gathers in
 * m_SuspicionDelta, and both are written out as queued commands after the loops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Transforms;

namespace ElroMex
{
    /// <summary>
    /// Gets all positions, filters it by teams and checks it by its position of the line of sight properties. 
    /// From there, look for obstacles and if there are, cancel this process, otherwise, provide the target Entity to the respective foreach enemy entity and clear the list
    /// </summary>
    [UpdateAfter(typeof(FollowTargetSystem))]
    class SimpleLoSSystem : ComponentSystem
    {
        /// <summary>
        /// One viewer's current best target: the viewer, the chosen target, the position of the
        /// target it was first recorded with, and the distance used to compare later candidates.
        /// </summary>
        struct NewTargetData
        {
            public Entity entity;
            public Entity targetEntity;
            public float2 position;
            public float distance;

            public NewTargetData(Entity e, Entity tE, float2 pos, float dist)
            {
                entity = e;
                targetEntity = tE;
                distance = dist;
                position = pos;
            }
        }

        /// <summary>
        /// Characters with BerserkData, no target yet and not dead; they choose by distance alone,
        /// without sight checks or throttling.
        /// </summary>
        struct BerserkGroup
        {
            public readonly int Length;
            [ReadOnly] public EntityArray Entities;
            [ReadOnly] public ComponentDataArray<Position> PositionData;
            [ReadOnly] public SharedComponentDataArray<TeamData> TeamData;

            [ReadOnly] public SubtractiveComponent<TargetData> filter1;
            [ReadOnly] public ComponentDataArray<BerserkData> filter2;
            [ReadOnly] public SubtractiveComponent<DeceasedData> filter3;
        }

        /// <summary>
        /// Enemies with simple sight data that have no target, are not berserk and are not dead;
        /// because TargetData is excluded, a viewer leaves this group once a target is assigned,
        /// and this group never shares an entity with BerserkGroup.
        /// </summary>
        struct Group
        {
            public readonly int Length;
            [ReadOnly] public EntityArray Entities;
            [ReadOnly] public ComponentDataArray<Position> PositionData;
            [ReadOnly] public ComponentDataArray<SimpleLineOfSightData> SightData;
            [ReadOnly] public SharedComponentDataArray<TeamData> TeamData;
            [ReadOnly] public ComponentArray<Enemy> EnemyData;
            [ReadOnly] public SubtractiveComponent<TargetData> filter1;
            [ReadOnly] public SubtractiveComponent<BerserkData> filter2;
            [ReadOnly] public SubtractiveComponent<DeceasedData> filter3;
            
        }

        [Inject] Group m_Group;
        [Inject] BerserkGroup m_BerserkGroup;
        ComponentGroup m_TargetGroup;

        /// <summary>
        /// m_Index holds a viewer's entity index, and m_Data at the same position holds that viewer's
        /// best target over all team passes; both lists are kept in step.
        /// </summary>
        NativeList<int> m_Index;
        NativeList<NewTargetData> m_Data;

        /// <summary>
        /// A one-element buffer reused by RaycastNonAlloc so no array is allocated per cast;
        /// RaycastResult reads and writes its only slot.
        /// </summary>
        RaycastHit2D[] m_Result = new RaycastHit2D[1];
        RaycastHit2D RaycastResult
        {
            get { return m_Result[0]; }
            set { m_Result[0] = value; }
        }

        /// <summary>
        /// Per disguised target, the DisguiseData to write back this frame, with suspicion raised
        /// by every viewer that noticed it.
        /// </summary>
        Dictionary<Entity, DisguiseData> m_SuspicionDelta = new Dictionary<Entity, DisguiseData>(4);

        FrameCounter m_Counter;
        int m_Mask;

        protected override void OnCreateManager(int capacity)
        {
            m_TargetGroup = GetComponentGroup(
                typeof(TeamData),
                typeof(Position),
                typeof(CharacterData),
                typeof(VisibilityData));

            m_Index = new NativeList<int>(256, Allocator.Persistent);
            m_Data = new NativeList<NewTargetData>(256, Allocator.Persistent);
            m_Counter = new FrameCounter(10);

            // Only colliders on these two layers can block sight in TargetInSight.
            m_Mask = LayerMask.GetMask(new string[] { "Default", "Foreground" });
        }

        protected override void OnDestroyManager()
        {
            // The lists use persistent native memory, so they must be released here.
            m_Index.Dispose();
            m_Data.Dispose();
        }

        protected override void OnUpdate()
        {
            // Read once so every viewer in this update is compared against the same count.
            var currentCount = m_Counter.ThrottledIncrementalCount;
            var dt = Time.deltaTime;

            // Targets are chosen afresh each frame; clearing keeps entries from earlier frames out
            // of the final loop.
            m_Index.Clear();
            m_Data.Clear();
            
            // These global Physics2D settings make the sight raycasts ignore trigger colliders and
            // colliders the ray starts inside.
            Physics2D.queriesHitTriggers = false;
            Physics2D.queriesStartInColliders = false;

            for (int team = 0; team < 3; team++)
            {
                m_TargetGroup.SetFilter(new TeamData((TEAM)team));

                int length = m_TargetGroup.CalculateLength();
                var targetPosition = m_TargetGroup.GetComponentDataArray<Position>();
                var characterData = m_TargetGroup.GetComponentDataArray<CharacterData>();
                var visibilityData = m_TargetGroup.GetComponentDataArray<VisibilityData>();
                var entities = m_TargetGroup.GetEntityArray();
                
                // Runs inside the team loop, so a berserk character's nearest-target search spans
                // every team other than its own.
                for (int i = 0; i < m_BerserkGroup.Length; i++)
                {
                    if (team == (int)m_BerserkGroup.TeamData[i].Value) continue;
                    
                    for (int j = 0; j < length; j++)
                    {
                        // Dead targets are skipped; berserk characters only pick living ones.
                        if (characterData[j].health <= 0) continue;
                        float distance = math.distance(targetPosition[j].Value.xy, m_BerserkGroup.PositionData[i].Value.xy);

                        // Linear search, so each berserk entity keeps one entry holding its nearest
                        // target.
                        int index = NativeArrayExtensions.IndexOf<int, int>(m_Index, m_BerserkGroup.Entities[i].Index);
                        if (index >= 0)
                        {
                            var target = m_Data[index];
                            // With candidates at 8 and then 5, the first is added and the second
                            // replaces it; a tie keeps the earlier one.
                            if (distance < target.distance)
                            {
                                target.targetEntity = entities[j];
                                target.distance = distance;
                                m_Data[index] = target;
                            }
                        }
                        else
                        {
                            m_Index.Add(m_BerserkGroup.Entities[i].Index);
                            m_Data.Add(new NewTargetData(m_BerserkGroup.Entities[i], entities[j], targetPosition[j].Value.xy, distance));
                        }
                    }
                }

                for (int i = 0; i < m_Group.Length; i++)
                {
                    // Only viewers whose entity index modulo Throttle equals this frame's count
                    // are checked; with a Throttle of 10 and a count of 3, indices 3, 13 and 23
                    // pass.
                    if (currentCount != m_Group.Entities[i].Index % m_Counter.Throttle) continue;
                    // A viewer that has already witnessed a death no longer looks at its own
                    // team's bodies, but still looks for opponents.
                    if (EntityManager.HasComponent<WitnessedDeadData>(m_Group.Entities[i]) && team == (int)m_Group.TeamData[i].Value) continue;
                    
                    // On its own team the viewer looks for bodies; on other teams it looks for
                    // living opponents.
                    if (team == (int)m_Group.TeamData[i].Value)
                    {
                        // go through each character
                        for (int j = 0; j < length; j++)
                        {
                            // Only dead teammates other than the viewer itself are considered
                            // here.
                            if (characterData[j].health > 0 || m_Group.Entities[i] == entities[j])
                                continue;

                            if (visibilityData[j].Value == VISIBILITY.NONE) continue;
                            
                            // No visibility is passed, so the default NORMAL scales the sight
                            // range for bodies.
                            float sightDistance = TargetInSight(
                                    m_Group.SightData[i],
                                    m_Group.PositionData[i].Value.xy,
                                    targetPosition[j].Value.xy,
                                    m_Group.EnemyData[i].FlipX);

                            // TargetInSight returns -1 when the target is not seen, otherwise the
                            // distance. A body at 7 sends the viewer to investigate through this
                            // branch, while a body at 2 terrifies it at once in the next.
                            if (sightDistance >= 6)
                            {
                                // Queued, not immediate, so the WitnessedDeadData check above only
                                // sees it from the next frame.
                                PostUpdateCommands.AddComponent(m_Group.Entities[i], new WitnessedDeadData());
                                //If they've already seen someone. They are engaged, so no need to dramatics.
                                if (!EntityManager.HasComponent<SightedEnemyData>(m_Group.Entities[i])
                                && !EntityManager.HasComponent<ObjectiveData>(m_Group.Entities[i]))
                                {
                                    // The objective points at the body's position and location and
                                    // combines moving there with becoming terrified and alert.
                                    PostUpdateCommands.AddComponent(m_Group.Entities[i], new ObjectiveData()
                                    {
                                        Distance = 3.5f,
                                        Position = targetPosition[j].Value.xy,
                                        Location = EntityManager.GetComponentData<LocationData>(entities[j]),
                                        Duration = 30f,
                                        IntValue = (int)OverheadAnimationType.Terrified,
                                        Type = OBJECTIVETYPE.GOTO | OBJECTIVETYPE.BECOME_TERRIFIED | OBJECTIVETYPE.BECOME_ALERT,
                                    });
                                    
                                    PostUpdateCommands.AddComponent(m_Group.Entities[i], new ThinkingData()
                                    {
                                        Duration = 1f
                                    });

                                    // These calls act on the MonoBehaviour straight away, unlike
                                    // the queued component changes.
                                    m_Group.EnemyData[i].SpawnOverhead((int)OverheadAnimationType.Avoid, false);
                                    m_Group.EnemyData[i].EVENT_PLAY_AUDIO(new FMODAudioEvent.Data()
                                    {
                                        attached = true,
                                        eventName = "event:/NPC/Speech/NPC_Speech_Investigate"
                                    });
                                }
                                // The first body seen is the one reacted to, so the rest of this team
                                // is skipped.
                                break;
                            }
                            else if(sightDistance >= 0)
                            {
                                PostUpdateCommands.AddComponent(m_Group.Entities[i], new WitnessedDeadData());

                                // A viewer already engaged with a sighted enemy is not made
                                // terrified again.
                                if (!EntityManager.HasComponent<SightedEnemyData>(m_Group.Entities[i]))
                                {
                                    PostUpdateCommands.AddComponent(m_Group.Entities[i], new TerrifiedData() {Duration = 30f});
                                    m_Group.EnemyData[i].SpawnOverhead((int)OverheadAnimationType.Terrified, true);
                                }
                                    
                                // An existing AlertStateData has its duration reset to 30 instead
                                // of being added twice.
                                if (!EntityManager.HasComponent<AlertStateData>(m_Group.Entities[i]))
                                {
                                    PostUpdateCommands.AddComponent(m_Group.Entities[i], new AlertStateData() {
                                        Duration = 30f
                                    });
                                }
                                else
                                {
                                    PostUpdateCommands.SetComponent(m_Group.Entities[i], new AlertStateData() {
                                        Duration = 30f
                                    });
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Opponent pass: every visible, living member of this team is a candidate.
                        for (int j = 0; j < length; j++)
                        {
                            if (visibilityData[j].Value == VISIBILITY.NONE) continue;
                            if (characterData[j].health <= 0) continue;
                            // Has this thing gone invisible via disguise?
                            float sightDistance = TargetInSight(
                                    m_Group.SightData[i],
                                    m_Group.PositionData[i].Value.xy,
                                    targetPosition[j].Value.xy,
                                    m_Group.EnemyData[i].FlipX,
                                    visibilityData[j].Value);

                            // Seen: a disguised target may raise suspicion instead of becoming a
                            // target.
                            if (sightDistance >= 0)
                            {
                                if(EntityManager.HasComponent<DisguiseData>(entities[j]))
                                {
                                    var disguise = EntityManager.GetComponentData<DisguiseData>(entities[j]);

                                    // The player controller is notified of being seen whenever its
                                    // disguise is checked, whether or not the disguise matches
                                    // this viewer's team.
                                    if (EntityManager.HasComponent<PlayerController>(entities[j]))
                                        EntityManager.GetComponentObject<PlayerController>(entities[j]).InLineOfSight();

                                    // A disguise matching the viewer's team hides the target from
                                    // it; the viewer only adds suspicion and moves on without
                                    // recording a target.
                                    if (disguise.Team == m_Group.TeamData[i].Value)
                                    {
                                        DisguiseData tempData;
                                        // The first viewer starts from the stored component and
                                        // later viewers add to the pending copy; for three viewers
                                        // and a dt of 0.02, suspicion rises by 0.06 this frame.
                                        if (m_SuspicionDelta.TryGetValue(entities[j], out tempData))
                                        {
                                            tempData.Suspicion += dt;
                                            m_SuspicionDelta[entities[j]] = tempData;
                                        }
                                        else
                                        {
                                            disguise.Suspicion += dt;
                                            m_SuspicionDelta.Add(entities[j], disguise);
                                        }
                                        continue;
                                    }
                                }
                                // Same keyed search as for berserk characters; since the two
                                // groups exclude each other, their entries never clash in m_Index.
                                int index = NativeArrayExtensions.IndexOf<int, int>(m_Index, m_Group.Entities[i].Index);
                                if (index >= 0)
                                {
                                    var target = m_Data[index];
                                    // sightDistance is the distance here, so the nearest visible opponent
                                    // is kept.
                                    if (sightDistance < target.distance)
                                    {
                                        target.targetEntity = entities[j];
                                        target.distance = sightDistance;
                                        m_Data[index] = target;
                                    }
                                }
                                else
                                {
                                    m_Index.Add(m_Group.Entities[i].Index);
                                    m_Data.Add(new NewTargetData(m_Group.Entities[i], entities[j], targetPosition[j].Value.xy, sightDistance));
                                }
                            }
                        }
                    }
                }
            }

            // Suspicion is written back once per target after all viewers have looked, then the
            // map is emptied for the next frame; EntityUpdater breaks the disguise once the value
            // reaches 1.
            if (m_SuspicionDelta.Count > 0)
            {
                foreach (var data in m_SuspicionDelta)
                {
                    PostUpdateCommands.SetComponent(data.Key, data.Value);
                }
                m_SuspicionDelta.Clear();
            }

            // Applies each viewer's best target; an entry whose target no longer exists is
            // dropped.
            for (int i = 0; i < m_Data.Length; i++)
            {
                var t = m_Data[i];
                if (EntityManager.Exists(t.targetEntity))
                {
                    // The Enemy component object is read directly because its overhead and audio
                    // calls run immediately.
                    Enemy npc = EntityManager.GetComponentObject<Enemy>(t.entity);
                    // Adding TargetData takes the viewer out of both groups on later frames, so it
                    // stops searching while it has a target.
                    PostUpdateCommands.AddComponent(t.entity, new TargetData(t.targetEntity));
                    int animation = 0;
                    if (!EntityManager.HasComponent<LastKnownTargetLocationData>(t.entity))
                        PostUpdateCommands.AddComponent(t.entity, new LastKnownTargetLocationData());

                    // The overhead animation ends as Notice when the viewer newly becomes alert or
                    // newly sights an enemy, and as Alert only when it was already alert and had
                    // already sighted one.
                    if (!EntityManager.HasComponent<AlertStateData>(t.entity))
                    {
                        PostUpdateCommands.AddComponent(t.entity, new AlertStateData() {
                                Duration = 90f
                            });

                        animation = (int)OverheadAnimationType.Notice;
                    }                        
                    else
                    {
                        PostUpdateCommands.SetComponent(t.entity, new AlertStateData() {
                                Duration = 90f
                            });
                        
                        animation = (int)OverheadAnimationType.Alert;
                    }

                    if (!EntityManager.HasComponent<SightedEnemyData>(t.entity))
                    {
                        PostUpdateCommands.AddComponent(t.entity, new SightedEnemyData());
                        animation = (int)OverheadAnimationType.Notice;
                    }

                    // Describes a suspicious sound of range 20, tagged with the viewer's team, the
                    // target, and the target's location and position at this moment.
                    SoundNotificationData soundData = new SoundNotificationData()
                    {
                        Flags = SoundNotificationData.FLAGS.SUSPICIOUS,
                        Range = 20f,
                        Target = new TargetData(t.targetEntity),
                        Team = EntityManager.GetSharedComponentData<TeamData>(t.entity).Value,
                        LastKnownLocation = new LastKnownTargetLocationData()
                        {
                            Location = EntityManager.GetComponentData<LocationData>(t.targetEntity),
                            Position = EntityManager.GetComponentData<Position>(t.targetEntity).Value.xy
                        }
                    };
                    
                    npc.SpawnOverhead(animation, true);

                    // AddComponent without an entity applies to the entity just created by
                    // CreateEntity in the same buffer, giving a standalone notification entity.
                    PostUpdateCommands.CreateEntity();
                    PostUpdateCommands.AddComponent(soundData);
                    npc.CastAlertableAudio(soundData, true);
                    npc.EVENT_PLAY_AUDIO(new FMODAudioEvent.Data()
                    {
                        attached = true,
                        eventName = "event:/NPC/Speech/NPC_Speech_TargetSighted"
                    });
                }
            }
        }

        /// <summary>
        /// Returns the distance to the target when the viewer can see it, or -1 when it cannot. It
        /// fails if the target is behind the viewer, farther than the visibility-scaled range, or
        /// blocked by a collider on the sight layers.
        /// </summary>
        float TargetInSight(SimpleLineOfSightData sight, float2 sourcePos, float2 targetPos, bool sourceFlipX, VISIBILITY targetVisibility = VISIBILITY.NORMAL)
        {
            // A target at the same x counts as on the left. The code treats FlipX as facing left,
            // so a target right of a flipped viewer or left of an unflipped one is behind it.
            var dir = (targetPos.x - sourcePos.x > 0f ? 1f : -1f);
            
            // if target is si facing the same direction, fail the condition.
            if ((dir == 1f && sourceFlipX) || (dir == -1f && !sourceFlipX)) return -1f;

            float distance = Unity.Mathematics.math.distance(targetPos, sourcePos);
            // Range scales with the integer value of the visibility: with sight.distance 10, a
            // value of 2 gives 10 and a value of 1 gives 5, while 0 gives 0, so only a target at
            // distance 0 passes.
            float cutoff = sight.distance * ((int)targetVisibility * 0.5f);
            if (distance > cutoff) return -1f;

            float angle = mathAngle(targetPos, sourcePos);
            
            // The slot is reset first because RaycastNonAlloc leaves it untouched when nothing is
            // hit, and a stale hit from an earlier call would otherwise block sight.
            RaycastResult = new RaycastHit2D();
            // The ray runs from the viewer toward the target for exactly the distance between
            // them, so colliders beyond the target do not count.
            Physics2D.RaycastNonAlloc(sourcePos, Unity.Mathematics.math.normalize(targetPos - sourcePos), m_Result, distance, m_Mask);
            var hit = RaycastResult;

            if (hit.collider != null)
            {
                return -1f;
            }

            return distance;
        }

        /// <summary>
        /// Angle in degrees between a and b taken as vectors from the origin: acos of their dot
        /// product over the product of their lengths, each length being the square root of the
        /// squared components. For a = (1,0) and b = (0,1) the dot is 0 and the result is 90; a
        /// zero vector divides by zero and gives NaN.
        /// </summary>
        private float mathAngle(float2 a, float2 b)
        {
            float2 two = new float2(2f, 2f);
            float dot = Unity.Mathematics.math.dot(a, b);
            float2 aa = Unity.Mathematics.math.pow(a, two);
            float2 bb = Unity.Mathematics.math.pow(b, two);
            return Unity.Mathematics.math.degrees(Unity.Mathematics.math.acos(dot / (Unity.Mathematics.math.sqrt(aa.x + aa.y) * (Unity.Mathematics.math.sqrt(bb.x + bb.y)))));
        }
    }
}
