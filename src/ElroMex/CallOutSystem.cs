/*
 * Runs enemy callouts per team. A per-team cooldown counts down while members that have a target
 * push their joystick hard to the side. When it runs out, the enemy speaks and a suspicious sound
 * notification about its target is queued. Cooldowns below 5 creep back up each frame, and
 * m_Climbed carries that fact from the first loop to the second so that a running team loses the
 * creep.
 */
namespace ElroMex
{
    using UnityEngine;
    using Unity.Entities;
    using Unity.Collections;
    using Unity.Mathematics;
    using Unity.Transforms;

    [UpdateAfter(typeof(FollowTargetSystem))]
    class CallOutSystem : ComponentSystem
    {
        /// <summary>
        /// Living enemies (no DeceasedData) that have joystick input, a team and a current target.
        /// </summary>
        struct Group
        {
            public readonly int Length;
            [ReadOnly]
            public EntityArray Entities;
            [ReadOnly]
            public ComponentDataArray<JoystickData> JoystickData;
            [ReadOnly]
            public SharedComponentDataArray<TeamData> TeamData;
            [ReadOnly]
            public ComponentDataArray<TargetData> TargetData;
            public ComponentArray<Enemy> EnemyData;
            public SubtractiveComponent<DeceasedData> filter2;
        }

        [Inject]
        Group m_Group;

        /// <summary>
        /// Seconds left before each team may call out again, indexed by (int)team, so every TEAM
        /// value reaching this system must cast to 0, 1 or 2. Each slot starts at 8.
        /// </summary>
        float[] m_CallCooldown;

        /// <summary>
        /// Per team, whether its cooldown climbed back this frame.
        /// </summary>
        bool[] m_Climbed;

        protected override void OnCreateManager(int capacity)
        {
            base.OnCreateManager(capacity);

            m_CallCooldown = new float[3];
            m_Climbed = new bool[3];

            for (int i = 0; i < m_CallCooldown.Length; i++)
                m_CallCooldown[i] = 8f;
        }

        protected override void OnUpdate()
        {
            float delta_time = Time.deltaTime;

            // callout cooldown: below 5 it climbs back, but not for a team with a fast-moving enemy
            // this frame (the first such enemy takes the climb back off below).
            for (int i = 0; i < m_CallCooldown.Length; i++)
            {
                m_Climbed[i] = m_CallCooldown[i] < 5f;
                if (m_Climbed[i])
                    m_CallCooldown[i] += delta_time;
            }

            for (int i = 0; i < m_Group.Length; i++)
            {
                TEAM team = m_Group.TeamData[i].Value;
                float2 speed = m_Group.JoystickData[i].Value;
                Enemy enemy = m_Group.EnemyData[i];
                TargetData target_data = m_Group.TargetData[i];

                if (math.abs(speed.x) > .75f)
                {
                    // Each fast enemy of a team takes off its own delta_time, so two runners count
                    // down twice as fast. For a team that climbed this frame, the extra
                    // subtraction below cancels the climb: cooldown 3 with dt 0.02 climbs to 3.02,
                    // then 3.02 - 0.02 - 0.02 gives 2.98.
                    float cooldown = m_CallCooldown[(int)team] - delta_time;

                    if (m_Climbed[(int)team])
                    {
                        cooldown -= delta_time;
                        m_Climbed[(int)team] = false;
                    }

                    if (cooldown <= 0f)
                    {
                        // Reads LocationData and Position directly from the target entity, so the
                        // target must carry both.
                        var notif = new SoundNotificationData()
                        {
                            Flags = SoundNotificationData.FLAGS.SUSPICIOUS,
                            Range = 20f,
                            Target = target_data,
                            Team = team,
                            LastKnownLocation = new LastKnownTargetLocationData {
                                    Location = EntityManager.GetComponentData<LocationData>(target_data.Value),
                                    Position = EntityManager.GetComponentData<Position>(target_data.Value).Value.xy
                                }
                        };

                        // After a call the team waits 4 to 8 seconds of running before the next.
                        cooldown = UnityEngine.Random.Range(4f, 8f);

                        // AddComponent without an entity puts the notification on the entity
                        // created just before it in the command buffer. Both take effect when the
                        // buffer plays back after this update.
                        PostUpdateCommands.CreateEntity();
                        PostUpdateCommands.AddComponent(notif);

                        enemy.CastAlertableAudio(notif, true);
                        enemy.EVENT_PLAY_AUDIO(new FMODAudioEvent.Data { attached = true, eventName = "event:/NPC/Speech/NPC_Speech_TargetSighted" });
                    }

                    // Written back whether or not a call fired, so the team's next fast enemy in
                    // this loop continues from this value.
                    m_CallCooldown[(int)team] = cooldown;
                }
            }
        }
    }
}
