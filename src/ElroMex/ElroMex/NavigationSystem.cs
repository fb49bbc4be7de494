/*
 * Steers platform-walking enemies across a graph of platforms and tiles supplied by
 * NavigationDataGenerator, and recomputes how visible entities are. Each update first resolves
 * every living entity's position to a platform and tile. It then picks a first hop toward a target
 * entity, an objective or a last known location and tags the entity with TravelData. TravelData
 * holders are walked to the hop's origin tile, where that component is swapped for EntryData,
 * which drives the jump, fall or ladder move. Visibility is recomputed last. The stage an entity
 * is in follows from the TravelData and EntryData it carries, which are added and removed through
 * PostUpdateCommands, so changes show up the following update.
 */
using ElroMex.ElroMex;
using System;
using Unity.Burst;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Entities;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;

namespace ElroMex.ElroMex
{
    /// <summary>
    /// Orders this system's update ahead of FollowTargetSystem within the frame, so the joystick
    /// and input values written here are in place before that system updates.
    /// </summary>
    [UpdateBefore(typeof(FollowTargetSystem))]
    class NavigationSystem : ComponentSystem
    {
        /// <summary>
        /// Navigation graph singleton; it may still be null when the system starts, so OnUpdate
        /// keeps fetching it and skips all work until it is available.
        /// </summary>
        private NavigationDataGenerator NavData;
        /// <summary>
        /// Recursion limit for FindBestPath: depths 0 and 1 may branch through neighbouring
        /// platforms and depth 2 only tests direct links, so routes of at most three platform hops
        /// are searched.
        /// </summary>
        private readonly int MAX_DEPTH = 2;

        /// <summary>
        /// Half extents of a tile, used by the index-returning GetCurrentTile as the box around a
        /// tile's point in which a position counts as standing on that tile.
        /// </summary>
        private static readonly float
            HALF_TILE_WIDTH = NavigationDataGenerator.TILE_WIDTH / 2f,
            HALF_TILE_HEIGHT = NavigationDataGenerator.TILE_HEIGHT / 2f;

        /// <summary>
        /// Every living entity with a Position and LocationData; CollectLocationData rewrites its
        /// LocationData each update, before any other stage reads it.
        /// </summary>
        [Inject] private LocationGroup m_LocationGroup;
        struct LocationGroup
        {
            public readonly int Length;
            [ReadOnly]
            public ComponentDataArray<Position> PositionData;
            public ComponentDataArray<LocationData> LocationData;
            /// <summary>
            /// Subtractive filters exclude entities that have the named component, here deceased
            /// ones.
            /// </summary>
            public SubtractiveComponent<DeceasedData> filter1;
        }

        /// <summary>
        /// Entities chasing another entity with no hop chosen yet: TargetData is present while
        /// TravelData, EntryData and ObjectiveData are absent, so an objective takes precedence
        /// over a target.
        /// </summary>
        [Inject] private FollowTargetGroup m_FollowTargetGroup;
        struct FollowTargetGroup
        {
            public readonly int Length;
            [ReadOnly]
            public EntityArray Entities;
            [ReadOnly]
            public ComponentDataArray<TargetData> TargetData;
            [ReadOnly]
            public ComponentDataArray<Position> PositionData;
            [ReadOnly]
            public ComponentDataArray<LocationData> LocationData;
            public ComponentArray<Enemy> EnemyData;
            public SubtractiveComponent<TravelData> filter1;
            public SubtractiveComponent<EntryData> filter2;
            public SubtractiveComponent<DeceasedData> filter3;
            public SubtractiveComponent<ObjectiveData> filter4;
        }

        /// <summary>
        /// Entities heading for a last known target location: excluded while they have TargetData
        /// or ObjectiveData, which makes this the lowest-priority goal. They are also excluded
        /// while ThinkingData is present, which ProcessEntryData adds when such a search reaches
        /// the right platform.
        /// </summary>
        [Inject] private FollowLocationGroup m_FollowLocationGroup;
        struct FollowLocationGroup
        {
            public readonly int Length;
            [ReadOnly]
            public EntityArray Entities;
            [ReadOnly]
            public ComponentDataArray<Position> PositionData;
            [ReadOnly]
            public ComponentDataArray<LocationData> LocationData;
            public ComponentArray<Enemy> EnemyData;
            public ComponentDataArray<LastKnownTargetLocationData> LKTLData;

            public SubtractiveComponent<TravelData> filter1;
            public SubtractiveComponent<EntryData> filter2;
            public SubtractiveComponent<DeceasedData> filter3;
            public SubtractiveComponent<TargetData> filter4;
            public SubtractiveComponent<ThinkingData> filter5;
            public SubtractiveComponent<ObjectiveData> filter6;
        }

        /// <summary>
        /// Entities heading for an objective; an objective wins over the other goals because the
        /// target and location groups exclude ObjectiveData. ThinkingData suspends this group as it
        /// does the location group.
        /// </summary>
        [Inject] private FollowObjectiveGroup m_FollowObjectiveGroup;
        struct FollowObjectiveGroup
        {
            public readonly int Length;
            [ReadOnly]
            public EntityArray Entities;
            [ReadOnly]
            public ComponentDataArray<Position> PositionData;
            [ReadOnly]
            public ComponentDataArray<LocationData> LocationData;
            [ReadOnly]
            public ComponentDataArray<ObjectiveData> ObjectiveData;
            public ComponentArray<Enemy> EnemyData;

            public SubtractiveComponent<TravelData> filter1;
            public SubtractiveComponent<EntryData> filter2;
            public SubtractiveComponent<DeceasedData> filter3;
            public SubtractiveComponent<ThinkingData> filter4;
        }

        /// <summary>
        /// Entities that already carry TravelData for a target entity; ProcessTravelData steers
        /// them toward the hop's origin tile by writing JoystickData and InputData.
        /// </summary>
        [Inject] private TravelTargetGroup m_TravelTargetGroup;
        struct TravelTargetGroup
        {
            public readonly int Length;
            [ReadOnly]
            public EntityArray Entities;
            [ReadOnly]
            public ComponentDataArray<TargetData> TargetData;
            [ReadOnly]
            public ComponentDataArray<Position> PositionData;
            [ReadOnly]
            public ComponentDataArray<LocationData> LocationData;
            [ReadOnly]
            public ComponentDataArray<TravelData> TravelData;
            public ComponentDataArray<JoystickData> JoystickData;
            public ComponentDataArray<InputData> InputData;
            public SubtractiveComponent<EntryData> filter1;
            public SubtractiveComponent<DeceasedData> filter2;
            public SubtractiveComponent<ObjectiveData> filter3;
        }

        /// <summary>
        /// TravelData holders whose goal is a last known location, again ranked below targets and
        /// objectives by the subtractive filters.
        /// </summary>
        [Inject] private TravelLocationGroup m_TravelLocationGroup;
        struct TravelLocationGroup
        {
            public readonly int Length;
            [ReadOnly]
            public EntityArray Entities;
            [ReadOnly]
            public ComponentDataArray<LastKnownTargetLocationData> LKTLData;
            [ReadOnly]
            public ComponentDataArray<Position> PositionData;
            [ReadOnly]
            public ComponentDataArray<LocationData> LocationData;
            [ReadOnly]
            public ComponentDataArray<TravelData> TravelData;
            public ComponentDataArray<JoystickData> JoystickData;
            public ComponentDataArray<InputData> InputData;
            public SubtractiveComponent<EntryData> filter1;
            public SubtractiveComponent<DeceasedData> filter2;
            public SubtractiveComponent<TargetData> filter3;
            public SubtractiveComponent<ObjectiveData> filter4;
        }

        /// <summary>
        /// TravelData holders with an objective, the highest-ranked goal, so no target or location
        /// exclusion is needed here.
        /// </summary>
        [Inject] private TravelObjectiveGroup m_TravelObjectiveGroup;
        struct TravelObjectiveGroup
        {
            public readonly int Length;
            [ReadOnly]
            public EntityArray Entities;
            [ReadOnly]
            public ComponentDataArray<ObjectiveData> ObjectiveData;
            [ReadOnly]
            public ComponentDataArray<Position> PositionData;
            [ReadOnly]
            public ComponentDataArray<LocationData> LocationData;
            [ReadOnly]
            public ComponentDataArray<TravelData> TravelData;
            public ComponentDataArray<JoystickData> JoystickData;
            public ComponentDataArray<InputData> InputData;
            public SubtractiveComponent<EntryData> filter1;
            public SubtractiveComponent<DeceasedData> filter2;
        }

        /// <summary>
        /// Entities in the middle of a jump, fall or ladder move described by EntryData;
        /// ProcessEntryData finds their goal from their other components at run time rather than
        /// through the group.
        /// </summary>
        [Inject] private EntryGroup m_EntryGroup;
        struct EntryGroup
        {
            public readonly int Length;
            [ReadOnly]
            public EntityArray Entities;
            [ReadOnly]
            public ComponentDataArray<Position> PositionData;
            [ReadOnly]
            public ComponentDataArray<EntryData> EntryData;
            [ReadOnly]
            public ComponentDataArray<LocationData> LocationData;
            public ComponentArray<Enemy> EnemyData;
            public ComponentDataArray<JoystickData> JoystickData;
            public ComponentDataArray<InputData> InputData;
            public SubtractiveComponent<DeceasedData> filter1;
        }

        [Inject] private VisibilityGroup m_VisibilityGroup;
        struct VisibilityGroup
        {
            public readonly int Length;
            [ReadOnly]
            public EntityArray Entities;
            [ReadOnly]
            public ComponentDataArray<LocationData> LocationData;
            [ReadOnly]
            public ComponentDataArray<Position> PositionData;
            public ComponentDataArray<VisibilityData> VisibilityData;
        }

        /// <summary>
        /// Every entity with VisibilityModifierData; each one can raise the visibility level of
        /// entities in VisibilityGroup.
        /// </summary>
        [Inject] private VisibilityModifierGroup m_VisibilityModifierGroup;
        struct VisibilityModifierGroup
        {
            public readonly int Length;
            [ReadOnly]
            public EntityArray Entities;
            [ReadOnly]
            public ComponentDataArray<VisibilityModifierData> ModifierData;
            [ReadOnly]
            public ComponentDataArray<Position> PositionData;
        }

        /// <summary>
        /// Supplies Throttle and ThrottledCount for the throttled stages; it is advanced once at
        /// the end of each OnUpdate that gets past the NavData check.
        /// </summary>
        private FrameCounter m_Counter;

        protected override void OnCreateManager(int capacity)
        {
            base.OnCreateManager(capacity);
            // Created once per system lifetime so its count carries across updates.
            m_Counter = new FrameCounter(8);
        }

        protected override void OnStartRunning()
        {
            // First attempt to fetch the generator singleton; it may not exist yet, which OnUpdate
            // handles.
            NavData = NavigationDataGenerator.instance;
        }

        protected override void OnUpdate()
        {
            // Until the generator exists, each update only retries the lookup and returns; no
            // stage runs and the frame counter does not advance.
            if (NavData == null)
            {
                NavData = NavigationDataGenerator.instance;
                return;
            }

            // Location data is refreshed first because every following stage compares platform and
            // tile ids from LocationData. An entity sits in at most one of the follow, travel and
            // entry groups, and the components that move it between them are applied after the
            // update, so it advances at most one stage per update.
            CollectLocationData();
            AssignTravelData();
            ProcessTravelData();
            ProcessEntryData();
            AssignVisibility();

            // Advances the counter that selects which entities the throttled loops handle in the
            // next update.
            m_Counter.Increment();
        }

        /// <summary>
        /// Records a PausePatrolData with the given time, using Set when the entity already has the
        /// component and Add otherwise, so one call covers both states.
        /// </summary>
        private void PausePatrol(Entity e, float time)
        {
            if (EntityManager.HasComponent<PausePatrolData>(e))
                PostUpdateCommands.SetComponent(e, new PausePatrolData(time));
            else
                PostUpdateCommands.AddComponent(e, new PausePatrolData(time));

        }
        /// <summary>
        /// Refreshes LocationData for every living entity every update, without throttling, seeding
        /// GetLocationData with the previous value so the last tile is tried first.
        /// </summary>
        private void CollectLocationData()
        {
            for (int i = 0; i < m_LocationGroup.Length; ++i)
            {
                m_LocationGroup.LocationData[i] = GetLocationData(m_LocationGroup.PositionData[i].Value.xy, m_LocationGroup.LocationData[i]);
            }
        }
        /// <summary>
        /// Recomputes VisibilityData for the throttled subset of entities. The starting level is
        /// the visibility of the tile the entity stands on, or its previous value when no tile is
        /// found. Each modifier in turn may only raise the level, in the order NONE, NEAR, NORMAL,
        /// FAR, never lower it.
        /// </summary>
        private void AssignVisibility()
        {
            int throttle = m_Counter.Throttle,
                slot = m_Counter.ThrottledCount;
            for (int id = 0; id < m_VisibilityGroup.Length; ++id)
            {
                // An entity is handled only when its Index modulo Throttle equals ThrottledCount;
                // for instance, with Throttle 8 and ThrottledCount 3, Index 11 is handled and
                // Index 12 waits for another slot.
                if (m_VisibilityGroup.Entities[id].Index % throttle != slot)
                    continue;

                // For living entities this LocationData was refreshed by CollectLocationData
                // earlier in the same update.
                var tile = NavData.GetTile(m_VisibilityGroup.LocationData[id]);
                VISIBILITY currentVisibility = tile == null ? m_VisibilityGroup.VisibilityData[id].Value : tile.visibility;
                for (int modHead = 0; modHead < m_VisibilityModifierGroup.Length; ++modHead)
                {
                    var modifier = m_VisibilityModifierGroup.ModifierData[modHead];
                    // Distance is measured in the xy plane only; z is ignored.
                    var distance = math.distance(m_VisibilityGroup.PositionData[id].Value.xy, m_VisibilityModifierGroup.PositionData[modHead].Value.xy);
                    var tempVisibility = currentVisibility;

                    // The checks are nested, so each level is reached only when the wider checks
                    // before it also pass. Example: near 10, normal 6, far 3 and a distance of 4
                    // lift NONE to NORMAL; a distance of 2 lifts it to FAR. FAR has no case and
                    // stays as it is.
                    switch (currentVisibility)
                    {
                        case VISIBILITY.NONE:
                            if (distance < modifier.NearVisibilityDistance)
                            {
                                tempVisibility = VISIBILITY.NEAR;
                                if (distance < modifier.NormalVisibilityDistance)
                                {
                                    tempVisibility = VISIBILITY.NORMAL;
                                    if (distance < modifier.FarVisiblityDistance)
                                        tempVisibility = VISIBILITY.FAR;
                                }
                            }
                            break;
                        case VISIBILITY.NEAR:
                            if (distance < modifier.NormalVisibilityDistance)
                            {
                                tempVisibility = VISIBILITY.NORMAL;
                                if (distance < modifier.FarVisiblityDistance)
                                    tempVisibility = VISIBILITY.FAR;
                            }
                            break;
                        case VISIBILITY.NORMAL:
                            if (distance < modifier.FarVisiblityDistance)
                                tempVisibility = VISIBILITY.FAR;
                            break;
                    }

                    // Conditions are only checked when this modifier would change the level. A
                    // Linecast from the modifier to the entity that hits anything on the Default
                    // or Foreground layers skips this modifier, leaving the level unchanged.
                    if (tempVisibility != currentVisibility && modifier.Conditions.HasFlag(VISIBILITYMODIFIERCONDITIONS.LINE_OF_SIGHT))
                    {
                        if (Physics2D.Linecast(m_VisibilityModifierGroup.PositionData[modHead].Value.xy, m_VisibilityGroup.PositionData[id].Value.xy, LayerMask.GetMask("Default", "Foreground")).transform != null)
                            continue;

                        // The facing test is only reached inside the line-of-sight branch, so
                        // FACING has effect only together with LINE_OF_SIGHT, and only when the
                        // modifier entity has an Enemy. With FlipX set, entities at a greater x
                        // than the modifier are skipped; without it, entities at a smaller x are
                        // skipped; equal x passes either way.
                        if(modifier.Conditions.HasFlag(VISIBILITYMODIFIERCONDITIONS.FACING) && EntityManager.HasComponent(m_VisibilityModifierGroup.Entities[modHead], typeof(Enemy)))
                        {
                            var modComponent = EntityManager.GetComponentObject<Enemy>(m_VisibilityModifierGroup.Entities[modHead]);
                            if (modComponent.FlipX && m_VisibilityGroup.PositionData[id].Value.x > m_VisibilityModifierGroup.PositionData[modHead].Value.x ||
                                !modComponent.FlipX && m_VisibilityGroup.PositionData[id].Value.x < m_VisibilityModifierGroup.PositionData[modHead].Value.x)
                                continue;
                        }

                    }

                    // Reached only when no condition skipped this modifier; the raised level
                    // becomes the starting point for the next modifier's thresholds.
                    currentVisibility = tempVisibility;
                }
                // Written once per handled entity after all modifiers; entities outside this
                // update's slot keep their previous value.
                m_VisibilityGroup.VisibilityData[id] = new VisibilityData { Value = currentVisibility };
            }
        }

        /// <summary>
        /// Chooses a first hop for entities that have a goal but no TravelData, throttled by the
        /// same counter slot as visibility. Goals come from a live target entity, from
        /// ObjectiveData, or from the last known target location, and each loop hands positions and
        /// locations to the AssignTravelData overload below.
        /// </summary>
        private void AssignTravelData()
        {
            int throttle = m_Counter.Throttle,
                slot = m_Counter.ThrottledCount;

            // Target followers: the target entity's own Position and LocationData supply the goal.
            for (int i = 0; i < m_FollowTargetGroup.Length; ++i)
            {
                Entity entity = m_FollowTargetGroup.Entities[i];
                if (entity.Index % throttle != slot)
                    continue;

                Entity target = m_FollowTargetGroup.TargetData[i].Value;
                Enemy component = m_FollowTargetGroup.EnemyData[i];

                // A destroyed target is skipped for this update; the entity's TargetData is left
                // in place.
                if (!EntityManager.Exists(target))
                    continue;

                // GetComponentData is called without a check, so a target is expected to have both
                // Position and LocationData.
                float2 targetPosition = EntityManager.GetComponentData<Position>(target).Value.xy;
                LocationData targetLocation = EntityManager.GetComponentData<LocationData>(target);
                float2 entityPosition = m_FollowTargetGroup.PositionData[i].Value.xy;
                LocationData entityLocation = m_FollowTargetGroup.LocationData[i];

                AssignTravelData(component, entity, entityPosition, targetPosition, entityLocation, targetLocation);
            }


            for (int i = 0; i < m_FollowObjectiveGroup.Length; ++i)
            {
                Entity entity = m_FollowObjectiveGroup.Entities[i];
                if (entity.Index % throttle != slot)
                    continue;

                ObjectiveData objective = m_FollowObjectiveGroup.ObjectiveData[i];
                Enemy component = m_FollowObjectiveGroup.EnemyData[i];
                float2 entityPosition = m_FollowObjectiveGroup.PositionData[i].Value.xy;
                LocationData entityLocation = m_FollowObjectiveGroup.LocationData[i];
                // Objectives store their own position and location, so no other entity is looked
                // up.
                AssignTravelData(component, entity, entityPosition, objective.Position, entityLocation, objective.Location);
            }

            for (int i = 0; i < m_FollowLocationGroup.Length; ++i)
            {
                Entity entity = m_FollowLocationGroup.Entities[i];
                if (entity.Index % throttle != slot)
                    continue;

                LastKnownTargetLocationData lktl = m_FollowLocationGroup.LKTLData[i];
                // The stored location is re-resolved against the stored position so a stale tile
                // id is corrected before platforms are compared.
                LocationData targetLocation = GetLocationData(lktl.Position, lktl.Location);

                // On reaching the platform of the last known location, a random entry of that
                // platform's adjacency list (int Random.Range excludes Count) becomes the new last
                // known location and is written back, and the enemy shows an overhead and plays
                // the target-lost speech event before the path search below runs against the new
                // goal.
                if(targetLocation.platformId >= 0 && targetLocation.platformId == m_FollowLocationGroup.LocationData[i].platformId)
                {
                    var adjacency = NavData.Platforms[targetLocation.platformId].adjacent;
                    var choice = adjacency[UnityEngine.Random.Range(0, adjacency.Count)];
                    targetLocation.platformId = choice.platformIdx;
                    targetLocation.tileId = choice.destination.index;
                    lktl.Position = choice.destination.origin;
                    lktl.Location = targetLocation;
                    m_FollowLocationGroup.LKTLData[i] = lktl;
                    var e = EntityManager.GetComponentObject<Enemy>(entity);
                    e.SpawnOverhead(11, false);
                    e.EVENT_PLAY_AUDIO(new FMODAudioEvent.Data { attached = true, eventName = "event:/NPC/Speech/NPC_Speech_TargetLost" });
                }

                Enemy entityComponent = m_FollowLocationGroup.EnemyData[i];
                float2 position = m_FollowLocationGroup.PositionData[i].Value.xy;
                float2 targetPosition = lktl.Position;
                LocationData entityLocation = m_FollowLocationGroup.LocationData[i];

                AssignTravelData(entityComponent, entity, position, targetPosition, entityLocation, targetLocation);

            }
        }

        /// <summary>
        /// Core of hop selection. Returns early when either platform is unknown (-1) or the current
        /// tile index is out of range. Otherwise it copies the tile's ledge flag to the character
        /// whether or not travel follows, and stops if already on the goal's platform. For a
        /// different platform it asks FindBestPath for the first link and, if one exists, clears
        /// Shuffle and Mirror and queues a TravelData whose origin is that link's tile on the
        /// current platform and whose dest is its tile on the next platform.
        /// </summary>
        private void AssignTravelData(Character character, Entity entity, float2 position, float2 targetPosition, LocationData location, LocationData targetLocation)
        {
            int startIdx = location.platformId;
            int endIdx = targetLocation.platformId;

            if (startIdx < 0 || endIdx < 0 || location.tileId < 0 || location.tileId >= NavData.Platforms[startIdx].tiles.Count)
                return;

            var tile = NavData.Platforms[startIdx].tiles[location.tileId];
            if(tile != null)
                character.m_OnLedge = tile.ledge;

            // Same platform needs no hop, so no TravelData is queued.
            if (startIdx == endIdx)
                return;

            // Get the intermediate step
            var result = FindBestPath(new int2(startIdx, endIdx), position, targetPosition);
            var firstStep = result.Item1;
            if (firstStep == null)
            {
                // No route within the search depth and no usable pathTo entry: the entity keeps
                // its follow state and is tried again at its next throttle slot.
                Debug.Log("WARNING: NO PATH TO TARGET! myIdx: " + startIdx + " targetIdx: " + endIdx);
                return;
            }

            // Shuffle and Mirror are cleared only when a hop is actually queued.
            character.Shuffle = false;
            character.Mirror = false;

            var buffer = PostUpdateCommands;
            // Added through the command buffer, so from the next update the entity leaves the
            // follow groups, which exclude TravelData, and enters the travel group matching its
            // goal.
            buffer.AddComponent(entity, new TravelData
            {
                origin = new LocationData(startIdx, firstStep.origin.index),
                dest = new LocationData(firstStep.platformIdx, firstStep.destination.index),
                method = firstStep.method
            });
        }

        /// <summary>
        /// Depth-limited search over platform links; platformIdx.x is the current platform and .y
        /// the goal. Item2 is the route length from myPos through each link's origin and
        /// destination points and on to targetPos, summed as straight lines. Direct links to the
        /// goal are tried first; only when none exist does it branch through every neighbour.
        /// </summary>
        private Tuple<NavigationDataGenerator.Entry, float> FindBestPath(int2 platformIdx, float2 myPos, float2 targetPos, int depth = 0)
        {
            var srcPlatform = NavData.Platforms[platformIdx.x];
            NavigationDataGenerator.Entry bestAdjacency = null;
            float minDist = float.MaxValue;
            for (int i = 0; i < srcPlatform.adjacent.Count; ++i)
            {
                var adjacency = srcPlatform.adjacent[i];
                if (adjacency.platformIdx == platformIdx.y)
                {
                    // Cost of a one-hop route. Example: myPos (0,0), origin (3,4), destination
                    // (3,8), targetPos (6,12) gives 5 + 4 + 5 = 14.
                    float distance = math.distance(myPos, adjacency.origin.point) + math.distance(adjacency.origin.point, adjacency.destination.point) + math.distance(adjacency.destination.point, targetPos);
                    if (distance < minDist)
                    {
                        minDist = distance;
                        bestAdjacency = adjacency;
                    }
                }
            }

            if (bestAdjacency == null && depth < MAX_DEPTH)
            {
                for (int i = 0; i < srcPlatform.adjacent.Count; ++i)
                {
                    var adjacency = srcPlatform.adjacent[i];

                    // The neighbour is searched from the point where this link lands, one level
                    // deeper, so its Item2 measures only the route onward from that landing point.
                    Tuple<NavigationDataGenerator.Entry, float> recursiveResult = FindBestPath(new int2(adjacency.platformIdx, platformIdx.y), adjacency.destination.point, targetPos, depth + 1);
                    if (recursiveResult == null)
                        continue;

                    // Neighbours are compared by onward cost alone; the length of the first link
                    // is added once, after the loop, for the chosen one.
                    float distance = recursiveResult.Item2;
                    if (distance < minDist)
                    {
                        minDist = distance;
                        bestAdjacency = adjacency;
                    }
                }

                if (bestAdjacency != null)
                {
                    minDist += math.distance(myPos, bestAdjacency.origin.point) + math.distance(bestAdjacency.origin.point, bestAdjacency.destination.point);
                }
            }

            // Returns the best link found; or, when none is found at depth 0, the precomputed
            // pathTo entry from the current platform to the goal, paired with float.MaxValue; or
            // null at deeper levels so the caller skips that neighbour. If that pathTo entry is
            // null, AssignTravelData logs a warning and queues nothing.
            return bestAdjacency == null ? depth == 0 ? new Tuple<NavigationDataGenerator.Entry, float>(NavData.Platforms[platformIdx.x].pathTo[platformIdx.y], minDist) : null : new Tuple<NavigationDataGenerator.Entry, float>(bestAdjacency, minDist);
        }

        /// <summary>
        /// Runs every update for all TravelData holders, in three loops that differ only in where
        /// the goal's location comes from. TravelData is dropped when a target entity no longer
        /// exists, when the entity already shares a known goal platform, when it is on neither end
        /// of the hop while the goal platform is known, or when the hop's origin tile does not
        /// resolve. Otherwise the joystick is pushed fully toward the origin tile, and on reaching
        /// that tile TravelData is swapped for EntryData.
        /// </summary>
        private void ProcessTravelData()
        {
            for (int i = 0; i < m_TravelTargetGroup.Length; ++i)
            {
                var entity = m_TravelTargetGroup.Entities[i];
                var target = m_TravelTargetGroup.TargetData[i].Value;
                if (!EntityManager.Exists(target))
                {
                    // With TravelData gone the entity returns to FollowTargetGroup, whose loop
                    // also skips targets that no longer exist.
                    PostUpdateCommands.RemoveComponent<TravelData>(entity);
                    continue;
                }
                var travelData = m_TravelTargetGroup.TravelData[i];
                var currentLocationData = m_TravelTargetGroup.LocationData[i];
                var targetLocationData = EntityManager.GetComponentData<LocationData>(target);

                if (targetLocationData.platformId == currentLocationData.platformId && targetLocationData.platformId >= 0)
                {
                    PostUpdateCommands.RemoveComponent<TravelData>(entity);
                    continue;
                }

                // Example: a hop from platform 2 to 5 with the goal on platform 7 while the entity
                // stands on 3; 3 is neither end, so the hop is dropped and the follow stage picks
                // a new one in a later update.
                if (targetLocationData.platformId >= 0 && (targetLocationData.platformId == currentLocationData.platformId || currentLocationData.platformId != travelData.origin.platformId && currentLocationData.platformId != travelData.dest.platformId))
                {
                    PostUpdateCommands.RemoveComponent<TravelData>(entity);
                    continue;
                }

                // The origin tile is looked up again each update; if it does not resolve, travel
                // is dropped.
                var tile = NavData.GetTile(travelData.origin.platformId, travelData.origin.tileId);

                if (tile == null)
                {
                    PostUpdateCommands.RemoveComponent<TravelData>(entity);
                    continue;
                }

                // Changes only the local copy; the stored LocationData keeps its value.
                if (currentLocationData.platformId < 0)
                    currentLocationData.platformId = travelData.origin.platformId;

                float2 currentPosition = m_TravelTargetGroup.PositionData[i].Value.xy;
                var joystickData = m_TravelTargetGroup.JoystickData[i];
                var inputData = m_TravelTargetGroup.InputData[i];
                // Full-speed step toward the origin tile: tile x 10 and entity x 7.5 give +1;
                // equal x gives -1.
                float step = tile.point.x - currentPosition.x > 0 ? 1 : -1;

                // Standing on the hop's origin tile: TravelData is replaced by EntryData carrying
                // both tiles' points and the move method, so ProcessEntryData performs the jump,
                // fall or ladder move from the next update.
                if (currentLocationData.tileId != -1 && travelData.origin.platformId == currentLocationData.platformId && travelData.origin.tileId == currentLocationData.tileId)
                {
                    var nextTile = NavData.GetTile(travelData.dest.platformId, travelData.dest.tileId);
                    PostUpdateCommands.RemoveComponent<TravelData>(entity);
                    PostUpdateCommands.AddComponent(entity, new EntryData
                    {
                        originIdx = travelData.origin.platformId,
                        destIdx = travelData.dest.platformId,
                        destPosition = nextTile.point,
                        originPosition = tile.point,
                        method = travelData.method
                    });
                }

                // The step is written even in the update that queues EntryData; InputData is
                // written back as it was read.
                joystickData.Value.x = step;
                m_TravelTargetGroup.JoystickData[i] = joystickData;
                m_TravelTargetGroup.InputData[i] = inputData;

            }
            // Same flow for last-known-location goals, whose location is re-resolved from the
            // stored position each update as in the follow stage.
            for (int i = 0; i < m_TravelLocationGroup.Length; ++i)
            {
                var entity = m_TravelLocationGroup.Entities[i];
                var travelData = m_TravelLocationGroup.TravelData[i];
                var currentLocationData = m_TravelLocationGroup.LocationData[i];
                var lktl = m_TravelLocationGroup.LKTLData[i];
                var targetLocationData = GetLocationData(lktl.Position, lktl.Location);

                if (targetLocationData.platformId == currentLocationData.platformId && targetLocationData.platformId >= 0)
                {
                    PostUpdateCommands.RemoveComponent<TravelData>(entity);
                    continue;
                }

                if (targetLocationData.platformId >= 0 && (targetLocationData.platformId == currentLocationData.platformId || currentLocationData.platformId != travelData.origin.platformId && currentLocationData.platformId != travelData.dest.platformId))
                {
                    PostUpdateCommands.RemoveComponent<TravelData>(entity);
                    continue;
                }

                var tile = NavData.GetTile(travelData.origin.platformId, travelData.origin.tileId);

                if (tile == null)
                {
                    PostUpdateCommands.RemoveComponent<TravelData>(entity);
                    continue;
                }

                if (currentLocationData.platformId < 0)
                    currentLocationData.platformId = travelData.origin.platformId;

                float2 currentPosition = m_TravelLocationGroup.PositionData[i].Value.xy;
                var joystickData = m_TravelLocationGroup.JoystickData[i];
                var inputData = m_TravelLocationGroup.InputData[i];
                float step = tile.point.x - currentPosition.x > 0 ? 1f : -1f;

                if (currentLocationData.tileId != -1 && travelData.origin.platformId == currentLocationData.platformId && travelData.origin.tileId == currentLocationData.tileId)
                {
                    var nextTile = NavData.GetTile(travelData.dest.platformId, travelData.dest.tileId);
                    PostUpdateCommands.RemoveComponent<TravelData>(entity);
                    PostUpdateCommands.AddComponent(entity, new EntryData
                    {
                        originIdx = travelData.origin.platformId,
                        destIdx = travelData.dest.platformId,
                        destPosition = nextTile.point,
                        originPosition = tile.point,
                        method = travelData.method
                    });
                }

                joystickData.Value.x = step;
                m_TravelLocationGroup.JoystickData[i] = joystickData;
                m_TravelLocationGroup.InputData[i] = inputData;

            }
            // Same flow for objective goals, whose location is read straight from ObjectiveData.
            for (int i = 0; i < m_TravelObjectiveGroup.Length; ++i)
            {
                var entity = m_TravelObjectiveGroup.Entities[i];
                var travelData = m_TravelObjectiveGroup.TravelData[i];
                var currentLocationData = m_TravelObjectiveGroup.LocationData[i];
                var targetLocationData = m_TravelObjectiveGroup.ObjectiveData[i].Location;

                if (targetLocationData.platformId == currentLocationData.platformId && targetLocationData.platformId >= 0)
                {
                    PostUpdateCommands.RemoveComponent<TravelData>(entity);
                    continue;
                }

                if (targetLocationData.platformId >= 0 && (targetLocationData.platformId == currentLocationData.platformId || currentLocationData.platformId != travelData.origin.platformId && currentLocationData.platformId != travelData.dest.platformId))
                {
                    PostUpdateCommands.RemoveComponent<TravelData>(entity);
                    continue;
                }

                var tile = NavData.GetTile(travelData.origin.platformId, travelData.origin.tileId);

                if (tile == null)
                {
                    PostUpdateCommands.RemoveComponent<TravelData>(entity);
                    continue;
                }

                if (currentLocationData.platformId < 0)
                    currentLocationData.platformId = travelData.origin.platformId;

                float2 currentPosition = m_TravelObjectiveGroup.PositionData[i].Value.xy;
                var joystickData = m_TravelObjectiveGroup.JoystickData[i];
                var inputData = m_TravelObjectiveGroup.InputData[i];
                float step = tile.point.x - currentPosition.x > 0 ? 1f : -1f;

                if (currentLocationData.tileId != -1 && travelData.origin.platformId == currentLocationData.platformId && travelData.origin.tileId == currentLocationData.tileId)
                {
                    var nextTile = NavData.GetTile(travelData.dest.platformId, travelData.dest.tileId);
                    PostUpdateCommands.RemoveComponent<TravelData>(entity);
                    PostUpdateCommands.AddComponent(entity, new EntryData
                    {
                        originIdx = travelData.origin.platformId,
                        destIdx = travelData.dest.platformId,
                        destPosition = nextTile.point,
                        originPosition = tile.point,
                        method = travelData.method
                    });
                }

                joystickData.Value.x = step;
                m_TravelObjectiveGroup.JoystickData[i] = joystickData;
                m_TravelObjectiveGroup.InputData[i] = inputData;

            }
        }

        /// <summary>
        /// Drives the move between platforms for each EntryData holder, every update. Ladder moves
        /// steer vertically until close to the destination height; jumps and falls steer
        /// horizontally and finish once at or past the destination x while grounded.
        /// </summary>
        private void ProcessEntryData()
        {
            for (int i = 0; i < m_EntryGroup.Length; ++i)
            {

                Entity entity = m_EntryGroup.Entities[i];
                LocationData targetLocationData;
                bool hasTarget = false;

                // Goal priority matches the group filters: objective first, then target, then last
                // known location; only the first two set hasTarget.
                if (EntityManager.HasComponent<ObjectiveData>(entity))
                {
                    targetLocationData = EntityManager.GetComponentData<ObjectiveData>(entity).Location;
                    hasTarget = true;
                }
                else if (EntityManager.HasComponent<TargetData>(entity))
                {
                    Entity target = EntityManager.GetComponentData<TargetData>(entity).Value;
                    // EntryData is dropped for a destroyed target; TargetData is left in place.
                    if (!EntityManager.Exists(target))
                    {
                        PostUpdateCommands.RemoveComponent<EntryData>(entity);
                        continue;
                    }

                    targetLocationData = EntityManager.GetComponentData<LocationData>(target);
                    hasTarget = true;
                }
                else if (EntityManager.HasComponent<LastKnownTargetLocationData>(entity))
                {
                    var lktl = EntityManager.GetComponentData<LastKnownTargetLocationData>(entity);
                    targetLocationData = GetLocationData(lktl.Position, lktl.Location);
                }
                else
                {
                    Debug.LogWarning("No valid target to complete navigation entry, removing component...");
                    PostUpdateCommands.RemoveComponent<EntryData>(entity);
                    continue;
                }

                float2 entityPos = m_EntryGroup.PositionData[i].Value.xy;

                LocationData entityLocationData = m_EntryGroup.LocationData[i];
                JoystickData joystickData = m_EntryGroup.JoystickData[i];
                InputData inputData = m_EntryGroup.InputData[i];


                EntryData entryData = m_EntryGroup.EntryData[i];
                int entityPlatform = entityLocationData.platformId;
                int targetPlatform = targetLocationData.platformId;
                float distance = float.MaxValue;

                // Non-ladder moves are abandoned when the entity already shares a known platform
                // with the goal, or stands on a platform that is neither end of the move. Ladder
                // moves skip this check and always run to their end height.
                if (entryData.method != NavigationDataGenerator.Entry.Method.LADDER && targetPlatform >= 0 && entityPlatform >= 0 && (targetPlatform == entityPlatform || entityPlatform != entryData.originIdx && entityPlatform != entryData.destIdx))
                {
                    PostUpdateCommands.RemoveComponent<EntryData>(entity);
                    // Reaching the last known location's platform starts a pause: ThinkingData
                    // lasting 0.5 to 2 seconds, which keeps the entity out of FollowLocationGroup
                    // while present, plus a five-second PausePatrolData.
                    if (!hasTarget && targetPlatform == entityPlatform)
                    {
                        PostUpdateCommands.AddComponent(entity, new ThinkingData { Duration = UnityEngine.Random.Range(0.5f, 2f) });
                        PausePatrol(entity, 5f);
                    }

                    continue;
                }

                if (entryData.method == NavigationDataGenerator.Entry.Method.LADDER)
                {
                    // Height is measured from one unit below the entity's position to the
                    // destination point. Joystick y is the clamped distance times 4, so a gap of
                    // 0.25 or more gives full speed and smaller gaps slow the climb, e.g. 0.1
                    // gives 0.4; UP or DOWN is flagged to match, DOWN when exactly level.
                    distance = math.abs(entryData.destPosition.y - (entityPos.y - 1f));
                    
                    float verticalMovementDirection = entryData.destPosition.y - (entityPos.y - 1f) > 0 ? 1 : -1;

                    joystickData.Value.y = math.clamp(verticalMovementDirection * distance * 4, -1f, 1f);
                    if (verticalMovementDirection == 1)
                        inputData.Value |= INPUTFLAG.UP;
                    else
                        inputData.Value |= INPUTFLAG.DOWN;

                    // Close enough: climbing ends on the Enemy and EntryData is queued for
                    // removal, while this update's joystick and input are still written below.
                    if (distance <= 0.25f)
                    {
                        Enemy c = m_EntryGroup.EnemyData[i];
                        c.IsClimbing = false;
                        PostUpdateCommands.RemoveComponent<EntryData>(entity);
                    }


                }
                else
                {
                    // Direction comes from the link itself, not the entity; links spanning less
                    // than one unit in x take the fromLadder path.
                    float stepDirection = entryData.destPosition.x - entryData.originPosition.x > 0 ? 1 : -1;
                    bool fromLadder = math.abs(entryData.destPosition.x - entryData.originPosition.x) < 1;
                    // Signed progress: positive while short of the destination, negative once past
                    // it. Example: origin x 8, dest x 12, entity x 11.9 gives step +1 and distance
                    // 0.1, so joystick x is 0.4.
                    distance = (entryData.destPosition.x - entityPos.x) * stepDirection;
                    // JUMP is held in every update of a jump move; DOWN is added on a fall only
                    // while the entity is more than two units above the destination.
                    if (entryData.method == NavigationDataGenerator.Entry.Method.JUMP)
                        inputData.Value |= INPUTFLAG.JUMP;
                    else if (entryData.method == NavigationDataGenerator.Entry.Method.FALL && entityPos.y - entryData.destPosition.y > 2f)
                        inputData.Value |= INPUTFLAG.DOWN;

                    // Except on fromLadder links, a negative distance is clamped to zero so an
                    // overshoot stops the push instead of reversing it; fromLadder links keep the
                    // sign and can steer back.
                    joystickData.Value.x = math.clamp(stepDirection * (fromLadder ? distance : math.max(0, distance)) * 4, -1f, 1f);
                    // Done once within 0.1 of the destination or past it, and only while grounded,
                    // so a jump still in the air keeps its EntryData.
                    if (distance <= 0.1f && m_EntryGroup.EnemyData[i].m_Grounded)
                    {
                        PostUpdateCommands.RemoveComponent<EntryData>(entity);
                    }

                }

                // Joystick and input are written back for every entity that got this far,
                // including one whose EntryData is being removed.
                m_EntryGroup.JoystickData[i] = joystickData;
                m_EntryGroup.InputData[i] = inputData;
            }
        }

        /// <summary>
        /// Resolves a position to platform and tile ids. The previous platform and tile are tried
        /// first; if the position is no longer on them, platforms are scanned in order and the
        /// first with a matching tile wins. When nothing matches, the old platformId is kept and
        /// tileId becomes -1, so an entity off every tile still reports its last platform.
        /// </summary>
        private LocationData GetLocationData(float2 position, LocationData data)
        {
            int platformIdx = data.platformId;
            int tileIdx = GetCurrentTile(platformIdx, data.tileId, position);
            if (tileIdx == -1)
            {
                for (int i = 0; i < NavData.Platforms.Count; ++i)
                {
                    tileIdx = GetCurrentTile(i, -1, position);

                    if (tileIdx == -1)
                        continue;
                    platformIdx = i;
                    break;
                }
            }
            data.platformId = platformIdx;
            data.tileId = tileIdx;
            return data;
        }

        /// <summary>
        /// Finds the first platform with a tile near the position, using the wider closest-tile
        /// test below; index stays -1 when no platform matches.
        /// </summary>
        private void GetPlatformIdx(float2 position, out int index)
        {
            index = -1;
            NavigationDataGenerator.Tile tile;
            for (int i = 0; i < NavData.Platforms.Count; ++i)
            {
                GetCurrentTile(i, position, out tile);

                if (tile == null)
                    continue;

                index = i;
                break;
            }
        }

        /// <summary>
        /// Closest-by-x tile of one platform. The tile point is raised by 1.5, and a position
        /// qualifies when within a full TILE_WIDTH horizontally and TILE_HEIGHT vertically of it;
        /// among qualifying tiles the smallest horizontal gap wins, the first on a tie, and tile
        /// stays null when none qualifies.
        /// </summary>
        private void GetCurrentTile(int platformIdx, float2 position, out NavigationDataGenerator.Tile tile)
        {
            float minDist = float.MaxValue;
            tile = null;
            for (int i = 0; i < NavData.Platforms[platformIdx].tiles.Count; ++i)
            {
                var tempTile = NavData.Platforms[platformIdx].tiles[i];
                var testPos = new float2(tempTile.point.x, tempTile.point.y + 1.5f);

                float testDistX = math.abs(testPos.x - position.x);
                float testDistY = math.abs(testPos.y - position.y);
                if (testDistX < minDist && testDistX <= NavigationDataGenerator.TILE_WIDTH && testDistY <= NavigationDataGenerator.TILE_HEIGHT)
                {
                    minDist = testDistX;
                    tile = tempTile;
                }
            }
        }

        /// <summary>
        /// First-match tile lookup used by GetLocationData; a platform of -1 returns -1 at once.
        /// The given tile index is tried before the scan, so an entity that stays on its tile costs
        /// one test. A position matches when within half a tile width of the tile point
        /// horizontally and within half a tile height of a point raised half a tile height above
        /// it, a box resting on the tile point. Returns -1 when no tile matches.
        /// </summary>
        private int GetCurrentTile(int platformIdx, int tileIdx, float2 position)
        {
            if (platformIdx == -1)
                return -1;

            if (tileIdx != -1 && tileIdx < NavData.Platforms[platformIdx].tiles.Count)
            {
                var testTile = NavData.Platforms[platformIdx].tiles[tileIdx];
                var testPos = new float2(testTile.point.x, testTile.point.y + HALF_TILE_HEIGHT);
                float testDistX = math.abs(testPos.x - position.x);
                float testDistY = math.abs(testPos.y - position.y);
                if (testDistX >= -HALF_TILE_HEIGHT && testDistX <= HALF_TILE_WIDTH && testDistY >= -HALF_TILE_HEIGHT && testDistY <= HALF_TILE_HEIGHT)
                {
                    return tileIdx;
                }
            }

            // Scanned in list order, so where boxes overlap the lower index wins.
            for (int i = 0; i < NavData.Platforms[platformIdx].tiles.Count; ++i)
            {
                var testTile = NavData.Platforms[platformIdx].tiles[i];
                var testPos = new float2(testTile.point.x, testTile.point.y + HALF_TILE_HEIGHT);
                float testDistX = math.abs(testPos.x - position.x);
                float testDistY = math.abs(testPos.y - position.y);
                if (testDistX >= -HALF_TILE_HEIGHT && testDistX <= HALF_TILE_WIDTH && testDistY >= -HALF_TILE_HEIGHT && testDistY <= HALF_TILE_HEIGHT)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
