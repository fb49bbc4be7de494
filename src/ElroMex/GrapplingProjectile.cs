/*
 * Grappling hook projectile that stretches along x toward characters ahead of its owner and pulls
 * the farthest one it touches back. Fire casts a ray from the far end of its reach toward the
 * owner, scales the collider to the resulting length, and self-destructs after one second. Trigger
 * contacts keep the farthest target and start Yank once. Yank waits two physics steps so that
 * farther contacts can still replace the target, then pulls, damages and disarms.
 */
using System.Collections;
using Unity.Mathematics;
using UnityEngine;

namespace ElroMex 
{
    public class GrapplingProjectile : Projectile
    {
        public override bool m_UseLateUpdate => false;

        public float m_MaxDistance = 5f;

        /// <summary>
        /// Starting at float.MinValue lets the first contact, even at distance zero, become the
        /// target.
        /// </summary>
        float m_TargetDistance = float.MinValue;

        float m_GrabDistance;

        bool m_GrabbedEnemy;

        static WaitForFixedUpdate m_Wait = new WaitForFixedUpdate();

        Character m_Target;

        Coroutine m_Coroutine;

        private void Enable() 
        {
            GetComponent<Collider2D>().enabled = true;
        }

        private void Disable() 
        {
            GetComponent<Collider2D>().enabled = false;
        }

        private void Destroy() 
        {
            Destroy(gameObject);
        }
        
        public override void Fire(Character owner, Vector2 direction, int layer)
        {
            if (owner == null) 
            {
                Destroy(gameObject);
                return;
            }

            int mask = LayerMask.GetMask("Guard", "Neutral", "Monster", "Hunter", "Passable_Character") & ~(1 << layer);

            Owner = owner;

            gameObject.layer = layer;
            // This is a global setting and stays on afterwards, so this cast and later queries
            // also hit trigger colliders.
            Physics2D.queriesHitTriggers = true;
            var raycast = Physics2D.Raycast(transform.position + new Vector3(m_MaxDistance * math.clamp(direction.x, -1, 1), 0, 0), -direction, m_MaxDistance, mask);
            float offset = raycast.transform == null ? 0 : raycast.transform.GetComponentInParent<Rigidbody2D>()?.velocity.x * 0.34f ?? 0;
            // The length is the horizontal gap from the owner to the hit's root, minus 2 and
            // floored at 0. The root's x is shifted by offset only when the hit body moves the way
            // the shot points. Example: owner at 0 and a still target at 4 give a length of 2,
            // while no hit gives the full 5.
            float length = Mathf.Max(0, raycast.collider == null ? m_MaxDistance : Vector3.Distance(new Vector3(raycast.transform.root.position.x + ((offset < 0) == (direction.x < 0) ? offset : 0), 0, 0), new Vector3(owner.Transform.position.x, 0, 0)) - 2);
            // Scale x is length / m_MaxDistance and is negative when firing left, so length 2 with
            // reach 5 gives 0.4 or -0.4.
            transform.localScale = new Vector3(length / (direction.x < 0 ? -m_MaxDistance : m_MaxDistance), 1, 1);
            m_OnHitAudioEvent = owner.ConsumeAudioEvent();

            Invoke(nameof(Destroy), 1);
        }

        public override void OnTriggerEnter2D(Collider2D collision)
        {
            // Yank zeroes both values, so every contact after the pull returns here.
            if (m_Damage <= 0 && m_Strength <= 0) return;

            var layer = collision.gameObject.layer;
            if (layer == 11 || layer == 13) return;
            var otherProjectile = collision.GetComponent<Projectile>();
            if (otherProjectile) return;
            var otherHitbox = collision.GetComponent<HitboxFeeder>();

            if 
            (
                otherHitbox != null &&
                otherHitbox.Type != HitboxManager.HitboxType.DANGER
            )
            {
                // Only horizontal distance between the two owners counts.
                float dist = Mathf.Abs(otherHitbox.Owner.Transform.position.x - Owner.Transform.position.x);

                if (dist > m_TargetDistance) 
                {
                    m_TargetDistance = dist;
                    m_Target = otherHitbox.Owner;

                    // The coroutine starts only once; later, farther contacts just swap m_Target
                    // before it acts.
                    if (m_Coroutine == null) m_Coroutine = StartCoroutine(Yank());
                }
            } 
        }

        IEnumerator Yank() 
        {
            yield return m_Wait;
            yield return m_Wait;
            Vector2 diff = Owner.Transform.position - m_Target.Transform.position;
            float force = 600f;
            // A target whose Poise + 2 is below m_Strength is also turned and made to jump, and
            // gets a quarter of the force (150 instead of 600).
            if (m_Target.Poise + 2 < m_Strength) 
            {
                m_Target.FlipX = m_Target.Mirror ? !Owner.FlipX : Owner.FlipX;
                force /= 4;
                m_Target.EVENT_JUMP();
            }
            m_Target.EVENT_PLAY_AUDIO(m_OnHitAudioEvent);
            m_Target.RigidBody.velocity = Vector2.zero;
            // The force is the owner-minus-target vector scaled, so it points toward the owner and
            // grows with the gap.
            m_Target.RigidBody.AddForce(diff * force, ForceMode2D.Force);
            m_Target.OnHitReceived(m_Damage, m_Strength, default, Owner);
            gameObject.layer = 13;
            m_Damage = m_Strength = 0;
        }
    }
}
