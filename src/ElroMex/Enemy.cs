/*
 * Character subclass for AI enemies. AliveCount rises in Awake and falls only after the Bleed
 * coroutine ends. In the air, horizontal input fades out over time. While shuffling, the enemy
 * turns to face its ECS target. When hit by a character on another team, it makes that character
 * its target and records where it was.
 */
using System.Collections;
using UnityEngine;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using FMODUnity;

namespace ElroMex
{
    public class Enemy : Character
    {
        /// <summary>
        /// Shared by every Enemy.
        /// </summary>
        public static int AliveCount = 0;

        [Tooltip("Combat distance is added to this value.")]
        public float m_ShuffleDistance = 5.5f;

        public override bool m_UseLateUpdate => true;

        private float m_DefaultAirSpeed;
        private float m_AirTime;

        private float m_DownActionTime = 0.0f;
        public override bool DownAction
        {
            get
            {
                // Stays true for 0.5 s after being set: set at time 10, it reads true until 10.5.
                // Setting false does not reset the timer, so it still reads true within that
                // window.
                return Time.time - m_DownActionTime < 0.5f;
            }
            set
            {
                if (value)
                    m_DownActionTime = Time.time;

                base.DownAction = value;
            }
        }


        protected override void Awake()
        {
            base.Awake();

            // Each enemy gets its own playback speed in [0.95, 1.05].
            PlaybackSpeed = m_DefaultPlaybackSpeed = UnityEngine.Random.Range(0.95f, 1.05f);
            m_DefaultAirSpeed = m_AirSpeed;

            ++AliveCount;
        }

        public override void FixedUpdateMe()
        {
            if (KnockedDown) m_JoystickInput = Vector2.zero;
            if (m_Grounded) m_AirTime = 0;
            else
            {
                m_AirTime += Time.fixedDeltaTime;
                // Air control stays full for the first second airborne, then falls to zero at 2 s.
                // At 1.5 s the factor is 0.5.
                m_JoystickInput.x *= Mathf.Clamp(2 - m_AirTime, 0, 1);
            }

            base.FixedUpdateMe();

            // Applied after the base update, so a ledge-caught enemy always requests climbing up.
            UpAction |= LedgeCaught;
        }

        public override void LateUpdateMe()
        {
            base.LateUpdateMe();

            if (!Shuffle || !CanChangeDirection) return;

            if (GetEntity(out Entity entity, out EntityManager manager))
            {
                if (manager.HasComponent<TargetData>(entity))
                {
                    TargetData data = manager.GetComponentData<TargetData>(entity);
                    // Only the x of the target's Position is compared, to set FlipX so the enemy
                    // faces the target.
                    float3 targetPosition = manager.GetComponentData<Position>(data.Value).Value;

                    Vector3 currentPosition = m_Transform.position;

                    if (FlipX && targetPosition.x > currentPosition.x ||
                        !FlipX && currentPosition.x > targetPosition.x)
                        FlipX = !FlipX;
                }
            }
        }

        public override void OnHitReceived(float dmg, float str, Vector2 force, Character from = null)
        {
            base.OnHitReceived(dmg, str, force, from);

            // The same manager variable receives both lookups. The team check compares the
            // TeamData shared components of the two entities.
            if(from != null && GetEntity(out Entity entity, out EntityManager manager) &&
                from.GetEntity(out Entity fromEntity, out manager))
            {
                TEAM team = this.GetEntitySharedData<TeamData>(manager, entity).Value;
                TEAM fromTeam = this.GetEntitySharedData<TeamData>(manager, fromEntity).Value;

                if (team != fromTeam)
                    SetTarget(from);
            }
        }

        /// <summary>
        /// A null character is ignored. Otherwise the target entity is written along with its
        /// position, velocity and LocationData as the last known values.
        /// </summary>
        public void SetTarget(Character character)
        {
            if(character != null)
            {
                character.GetEntity(out Entity entity, out EntityManager manager);
                this.UpdateEntityData<TargetData>(new TargetData(entity));
                this.UpdateEntityData<LastKnownTargetLocationData>(new LastKnownTargetLocationData()
                {
                    Position = (Vector2)character.Transform.position,
                    Direction = character.RigidBody.velocity,
                    Location = character.GetEntityData<LocationData>(manager, entity)
                });
            }
        }

        /// <summary>
        /// The count drops only once the base bleed coroutine has finished.
        /// </summary>
        protected override IEnumerator Bleed(bool waitForGround = true)
        {
            yield return base.Bleed(waitForGround);

            --AliveCount;
        }
    }
}
