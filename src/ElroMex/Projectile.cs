/*
 * A physics-driven projectile that flies, damages the first character hitbox it touches, and then
 * becomes inert debris. Fire sets the owner, layer, launch force and facing, and the UpdateManager
 * registration made in OnEnable drives FixedUpdateMe and LateUpdateMe. On a trigger hit, the
 * hitbox type decides whether it deals damage, is guarded, or feeds stamina. Afterwards damage and
 * strength are zeroed, the layer becomes 13, and DisableWhenInactive waits for the body to settle
 * before freezing and destroying it. BreakProjectile splits it into two debris pieces by cloning
 * itself.
 */
using UnityEngine;
using Unity.Mathematics;
using Random = UnityEngine.Random;

namespace ElroMex {
    public class Projectile : MonoBehaviour, UpdaterInterface {
        private static WaitForSeconds m_OneSecond = new WaitForSeconds(1);
        private static WaitForSeconds m_ThirtySeconds = new WaitForSeconds(1);

        /// <summary>
        /// Per-axis speed below which the body counts as at rest.
        /// </summary>
        private static float2 m_Epsilon = new float2(0.01f, 0.01f);

        public Sprite m_BrokenPieceA;
        public Sprite m_BrokenPieceB;

        public float m_Speed = 350f;

        public float m_Damage = 1f;
        public float m_Strength = 1f;
        public float m_APGainOnBreak = 0.2f;

        public int m_OnHitFX = 2;
        public int m_OnGuardFX = 5;

        public FMODAudioEvent m_OnHitAudioEvent;

        public Rigidbody2D m_RigidBody;

        private SpriteRenderer m_Renderer;

        /// <summary>
        /// A single-slot buffer, so GetContacts only reports whether any contact exists and
        /// allocates nothing.
        /// </summary>
        readonly Collider2D[] m_Contacts = new Collider2D[1];

        public Character Owner { get; protected set; }

        public virtual bool m_UseUpdate { get { return false; } }
        public virtual bool m_UseFixedUpdate { get { return true; } }
        public virtual bool m_UseLateUpdate { get { return true; } }

        private void Awake() {
            m_Renderer = GetComponent<SpriteRenderer>();
        }

        private void OnEnable() => UpdateManager.AddItem(this);
        private void OnDisable() => UpdateManager.RemoveItem(this);

        /// <summary>
        /// Polls once per second until both velocity components are within 0.01. It then
        /// unregisters, stops simulation, disables the collider, waits again and destroys the
        /// object.
        /// </summary>
        private System.Collections.IEnumerator DisableWhenInactive() {
            do {
                yield return m_OneSecond;
            } while (!math.all(math.abs(m_RigidBody.velocity) <= m_Epsilon));

            // clear callbacks
            UpdateManager.RemoveItem(this);

            // Force inactive
            m_RigidBody.simulated = false;
            Collider2D collider = GetComponent<Collider2D>();
            if (collider != null)
                collider.enabled = false;

            yield return m_ThirtySeconds;

            Destroy(gameObject);
        }

        public virtual void Fire(Character owner, Vector2 direction, int layer) {
            Owner = owner;

            gameObject.layer = layer;
            
            // The launch impulse scales with m_Speed: a unit direction with the default 350 gives
            // a force of 350.
            m_RigidBody.AddForce(direction * m_Speed);
            SetRotationByVelocity(direction);
            m_OnHitAudioEvent = owner?.ConsumeAudioEvent();
        }

        public virtual void UpdateMe() { }

        public virtual void FixedUpdateMe() {
            // Only spent projectiles (zero damage) get ground handling. They get drag 3 while
            // touching something; otherwise horizontal speed decays by 0.5 per second, for example
            // ×0.99 per 0.02 s step.
            if (m_RigidBody != null && m_Damage == 0) {
                if (m_RigidBody.GetContacts(m_Contacts) > 0)
                    m_RigidBody.drag = 3f;
                else {
                    m_RigidBody.drag = 0f;
                    m_RigidBody.velocity *= new Vector2(1f - 0.5f * Time.fixedDeltaTime, 1f);
                }
            }
        }

        public virtual void LateUpdateMe() {
            // Live projectiles face along their current velocity.
            if (m_Damage > 0) {
                Vector2 velocity = m_RigidBody.velocity;
                SetRotationByVelocity(m_RigidBody.velocity);
            }
        }

        protected void SetRotationByVelocity(Vector2 velocity) {
            float rotation = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(rotation, Vector3.forward);
        }

        public virtual void OnTriggerEnter2D(Collider2D collision) {
            // Handle its damage
            if (m_Damage > 0 || m_Strength > 0) {
                // check if the object we struck is not breakable
                int layer = collision.gameObject.layer;
                // Layer 13 is where spent projectiles are put, so debris never triggers hits
                // again; the other listed layers are also skipped.
                if (layer == 11 || layer == 13 || layer == 15 || layer == 16)
                    return;

                // Ignore other projectiles
                if (collision.GetComponent<Projectile>()) 
                    return;

                // Check for given feedback
                HitboxFeeder hitbox = collision.GetComponent<HitboxFeeder>();
                if (hitbox != null) {
                    Character target = hitbox.Owner;
                    switch (hitbox.Type) {
                        case HitboxManager.HitboxType.TRIGGER:
                            // Inflict damage
                            target.OnHitReceived(m_Damage, m_Strength, default, Owner);
                            // The last argument flips the effect when the projectile moves left or
                            // is still; the guard case below uses the opposite test.
                            EffectSpawner.PlayHitEffect(m_OnHitFX, transform.position, target.SortingOrder + 1, (Vector2.Dot(m_RigidBody.velocity, Vector2.right) <= 0f));
                            
                            target.EVENT_PLAY_AUDIO(m_OnHitAudioEvent);
                            OnHit(target, hitbox.Type);

                            // Unity destroys the object at the end of the frame, so the
                            // inert-state code after the switch still runs for this hit.
                            Destroy(gameObject);
                            break;
                        case HitboxManager.HitboxType.GUARD:
                            // Check if it parried
                            target.OnGuardReceived(transform.position, default);
                            EffectSpawner.PlayHitEffect(m_OnGuardFX, transform.position, target.SortingOrder + 1, (Vector2.Dot(m_RigidBody.velocity, Vector2.right) >= 0f));

                            OnHit(target, hitbox.Type);
                            BreakProjectile();
                            break;
                        case HitboxManager.HitboxType.HURT:
                            // Gain stamina
                            target.Stamina += m_APGainOnBreak;
                            OnHit(target, hitbox.Type);
                            BreakProjectile();
                            break;
                        default: return;
                    }
                }
                else if (collision.isTrigger)
                    return;
                else
                    m_Renderer.sortingOrder = 4;

                // At this point, the projectile is spent and becomes inert.
                GetComponent<Collider2D>().isTrigger = false;

                gameObject.layer = 13;
                m_Strength = m_Damage = 0f;
                m_RigidBody.drag = 0.5f;
                StartCoroutine(DisableWhenInactive());
            }
        }

        protected virtual void OnHit(Character target, HitboxManager.HitboxType hitboxType) {
        }

        protected virtual void OnCollisionEnter2D(Collision2D collision) {
            // Bounces only off surfaces whose normal is within 60 degrees of up: horizontal speed
            // keeps 75% and vertical speed reverses.
            if (Vector2.Dot(collision.contacts[0].normal, Vector2.up) > 0.5)
                m_RigidBody.velocity *= new Vector2(0.75f, -1f);
        }

        /// <summary>
        /// The clone is made after damage, strength, layer and trigger state are cleared, so both
        /// pieces start inert; they then get opposite random kicks. With rng 0.5, this piece gets
        /// up force 150 and torque 1.5, while the clone gets down force 50 and torque -1.5 and
        /// draws on top at order 6.
        /// </summary>
        public virtual void BreakProjectile() {
            float rng = Random.Range(-1f, 1f);

            GetComponent<Collider2D>().isTrigger = false;
            gameObject.layer = 13;

            Projectile a = this;
            a.m_Strength = m_Damage = 0f;
             Projectile b = Instantiate(gameObject).GetComponent<Projectile>();

            GetComponent<SpriteRenderer>().sprite = m_BrokenPieceA;
            // Halves this piece's velocity and gives the clone the same halved value.
            Vector2 velocity = m_RigidBody.velocity /= 2;
            m_RigidBody.AddForce(Vector2.up * 300 * rng);
            m_RigidBody.AddTorque(rng * 3);

            b.GetComponent<SpriteRenderer>().sprite = m_BrokenPieceB;
            b.m_RigidBody.drag = m_RigidBody.drag = 0;
            b.m_RigidBody.angularDrag = m_RigidBody.angularDrag = 2;
            b.m_RigidBody.gravityScale = m_RigidBody.gravityScale = 1f;
            b.m_RigidBody.velocity = velocity;
            b.m_RigidBody.AddForce(Vector2.down * 100 * rng);
            b.m_RigidBody.AddTorque(-rng * 3);
            // Only the clone's settling coroutine starts here; when called from OnTriggerEnter2D,
            // that method starts this piece's own coroutine afterwards.
            b.StartCoroutine(b.DisableWhenInactive());

            if (rng > 0)
                b.m_Renderer.sortingOrder = 6;
            else
                m_Renderer.sortingOrder = 6;

        }
    }
}
