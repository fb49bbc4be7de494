/*
 * A stationary flame hitbox that grabs characters entering it and burns them every physics step.
 * Fire mirrors it to face the given direction without applying any force. OnTriggerEnter2D freezes
 * and holds each new hurt target. FixedUpdateMe deals rate-scaled damage while m_Damage is
 * positive, routing it through guard absorption when the target is guarding. Enable and Disable
 * toggle the collider; Disable also releases held targets and zeroes damage, which stops the
 * burning.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ElroMex {
    public class FlameProjectile : Projectile {
        private static int m_GuardIdleHash  = Animator.StringToHash("Guard Idle");
        private static int m_GuardStartHash = Animator.StringToHash("Guard Start");
        private static int m_GuardEndHash   = Animator.StringToHash("Guard End");
        private static int m_GuardHitHash   = Animator.StringToHash("Guard Hit");

        private Vector2 m_Direction;
        /// <summary>
        /// Each character is added at most once, so repeated trigger entries don't grab it again.
        /// </summary>
        private List<Character> m_Targets = new List<Character>(8);

        /// <summary>
        /// The flame is never rotated by velocity because late updates are off; its burn logic runs
        /// in fixed updates instead.
        /// </summary>
        public override bool m_UseLateUpdate { get { return false; } }
        public override bool m_UseFixedUpdate { get { return true; } }

        private void Enable() {
            GetComponent<Collider2D>().enabled = true;
        }

        private void Disable() {
            GetComponent<Collider2D>().enabled = false;
            for (int i = 0; i < m_Targets.Count; ++i) {
                m_Targets[i].IsHeld = false;
                m_Targets[i].PlaybackSpeed = 1f;
                m_Targets[i].SpriteTransform.localPosition = Vector3.zero;
            }

            m_Damage = 0;
        }

        /// <summary>
        /// Unlike the base Fire, no force is applied and the layer is left unchanged. When aimed
        /// left, the flame only mirrors itself by negating the collider offset x and the first
        /// child's local x.
        /// </summary>
        public override void Fire(Character owner, Vector2 direction, int layer) {
            Owner = owner;

            // Add a small offset forward so it appears in-front of flamejet
            transform.localPosition += Vector3.forward;

            if (direction.x < 0) {
                GetComponent<SpriteRenderer>().flipX = true;
                GetComponent<Collider2D>().offset *= new Vector2(-1, 1);

                Transform child = transform.GetChild(0);
                child.localPosition = Vector3.Scale(child.localPosition, new Vector3(-1, 1, 1));
            }
            m_Direction = direction;

            m_OnHitAudioEvent = owner.ConsumeAudioEvent();
        }

        public void Destroy() {
            Destroy(gameObject);
        }

        /// <summary>
        /// Replaces the base hit logic: only hurt hitboxes of characters other than the owner are
        /// grabbed, then held in place with their animation frozen.
        /// </summary>
        public override void OnTriggerEnter2D(Collider2D collision) {
            // Handle its damage
            Character target;
            HitboxFeeder hitbox = collision.GetComponent<HitboxFeeder>();
            if (hitbox != null && hitbox.Type == HitboxManager.HitboxType.HURT && !m_Targets.Contains(target = hitbox.Owner) && target != Owner) {
                m_Targets.Add(target);

                target.IsHeld = true;
                target.PlaybackSpeed = 0f;
            }
        }

        public override void FixedUpdateMe() {
            if (m_Damage > 0) {
                for (int i = 0; i < m_Targets.Count; ++i) {
                    if (m_Targets[i].Health > 0) {
                        AnimatorStateInfo state;
                        if (m_Targets[i].GuardDamageAbsorption != null &&
                            ((state = m_Targets[i].CurrentAnimationState()).shortNameHash == m_GuardIdleHash || state.shortNameHash == m_GuardStartHash)) {
                            // Damage is a per-second rate: with m_Damage 10 and a 0.02 s step, 0.2
                            // is offered to the guard, along with a push of direction × 300.
                            float remainDamage = m_Targets[i].GuardDamageAbsorption(m_Damage * Time.fixedDeltaTime, m_Direction * 300);
                            if (remainDamage > 0) {
                                // Deal with overdamage
                                m_Targets[i].OnHitReceived(remainDamage, Mathf.Max(m_Targets[i].Poise, m_Strength), default, Owner);

                                // Stagger 
                                if (state.shortNameHash == m_GuardStartHash || state.shortNameHash == m_GuardIdleHash || state.shortNameHash == m_GuardHitHash || state.shortNameHash == m_GuardEndHash)
                                    m_Targets[i].Stagger();
                            }
                        }
                        else {
                            m_Targets[i].MovementModifier = 0f;
                            m_Targets[i].OnHitReceived(m_Damage * Time.fixedDeltaTime, m_Strength, default, Owner);
                        }

                        // Jitters the sprite horizontally by up to ±0.09375 units each step to
                        // give a burning shake.
                        m_Targets[i].SpriteTransform.localPosition = new Vector3(Random.Range(-3f, 3f) * 0.03125f, 0f, 0f);
                        // The horizontal push shrinks with poise: poise 5 gives 10 force units per
                        // step, and any poise below 1 counts as 1.
                        m_Targets[i].RigidBody.AddForce(new Vector2(m_Direction.x, 0f) * 50f / Mathf.Max(1f, m_Targets[i].Poise));
                    }
                }
            }
        }
    }
}
