/*
 * Runs a 2D side-on fighter character: physics movement, ground and ledge detection, climbing,
 * guarding, stamina, abilities, hit reactions, disguises, audio alerts and network mirroring.
 * Unity's Awake and OnEnable set it up and register it, and an update manager then drives
 * FixedUpdateMe and LateUpdateMe. Input arrives through InputListener and InputChanged, while
 * animation events call the EVENT_ methods to lock movement, spend meters, fire projectiles or
 * queue deferred rigidbody actions. Hits flow from HitboxContact into OnHitReceived,
 * OnGuardReceived and OnAttackHit. Offline these call onhit, onguard and onattack directly; on a
 * network the owner sends RPCs so every peer runs the same handlers on the main thread. State is
 * also written into ECS entity components (location, morale, disguise, team, deceased) for other
 * systems, and a static UID registry lets a kill credit XP to the attacker.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using BeardedManStudios.Forge.Networking;
using BeardedManStudios.Forge.Networking.Generated;
using BeardedManStudios.Forge.Networking.Unity;
using FMODUnity;
using Unity.Burst;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Entities;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Rendering;
using Unity.Transforms;
using UnityEngine;
using UnityEngine.UI;
using Math = Unity.Mathematics.math;
using Application = UnityEngine.Application;
using Random = UnityEngine.Random;

namespace ElroMex
{
    /// <summary>
    /// Registered with UpdateManager in OnEnable and removed in OnDisable. The three overridable
    /// m_Use flags below report false for UpdateMe and true for FixedUpdateMe and LateUpdateMe.
    /// </summary>
    public class Character : MonoBehaviour, UpdaterInterface
    {
        [Header("Basic Stats")]
        public int m_BaseXP = 1;
        public CharacterID m_ID;
        public DisguiseConfigData m_Identity;
        public float m_Health = 20;
        /// <summary>
        /// Fraction of m_MaxGuardMeter that guarding or dodging needs before it may start, and that
        /// EVENT_SPEND_STAMINA removes. It also scales the stamina gained per blocked hit in
        /// onguard. With a max meter of 1 and a cost of 0.2, a meter of 0.15 refuses both guard and
        /// dodge.
        /// </summary>
        public float STAMINA_ACTION_COST = 0.2f;
        /// <summary>
        /// Fraction of the guard meter that the first blocked hit removes in onguard. Each further
        /// block within 5 seconds lowers it by 0.01, down to a floor of 0.01.
        /// </summary>
        public float GUARD_ACTION_COST = 0.1f;
        /// <summary>
        /// Guard meter lost per second while guarding. The matching regen rate applies only when
        /// not guarding and more than 1 second after the last jump or dodge.
        /// </summary>
        public float GUARD_DECAY_RATE = 1f;
        public float GUARD_REGEN_RATE = 1f;
        public float m_MaxStamina = 1;
        public float m_MaxGuardMeter = 1;

        /// <summary>
        /// Shared 1x1 fallback textures created once in Awake: black for emission and flat (0.5,
        /// 0.5, 1) for normals. They are uploaded whenever a null map is passed to
        /// UpdateLightingData.
        /// </summary>
        private static Texture2D m_BlackTex;
        private static Texture2D m_BumpTex;

        [FriendlyName("Speed Multiplier")]
        [SerializeField, HideInInspector]
        protected float m_AnimationMovementModifier = 1;

        /// <summary>
        /// Cleared by animation events to lock facing. UpdateDirection and the ledge-release check
        /// both read it.
        /// </summary>
        protected bool m_AnimationAllowDirectionChange = true;

        /// <summary>
        /// Size of Capsule Body
        /// </summary>
        public float2 m_BodySize = new float2(1, 2);

        /// <summary>
        /// Grounded characters use the normal gravity scale. Airborne ones switch to the falling
        /// scale times the loadout's FallingGravityMultiplier once the jump timer has run out.
        /// </summary>
        public float m_NormalGravity = 1;
        public float m_FallingGravity = 5;
        public float m_GroundDrag = 15;
        public float m_AirDrag = 3;
        /// <summary>
        /// Ground and air speed are force magnitudes fed to AddForce every fixed step, not target
        /// velocities. Actual speed settles against m_GroundDrag or m_AirDrag.
        /// </summary>
        public int m_GroundSpeed = 100;
        public int m_AirSpeed = 25;
        public int m_JumpForce = 1500;

        /// <summary>
        /// How heavily is the players movement impeded by slowing triggers like SLOW and QUICK_SAND
        /// </summary>
        public float m_SnareStrength = 0.15f;

        /// <summary>
        /// Base distance that StanceOffset adds its adjustable offset to.
        /// </summary>
        public float m_CombatDistance = 2.5f;

        [FriendlyName("Base Poise")] public float m_BasePoise = 1f;

        /// <summary>
        /// Set to 0.25 seconds by KnockedBack and reduced by the fixed delta every step.
        /// KnockedBack reads true while it is above zero.
        /// </summary>
        private float m_KnockbackLockTimer = 0;

        protected float m_GuardMeter = 1f;
        private Dictionary<string, float> m_AudioParameters = new Dictionary<string, float>(4);

        /// <summary>
        /// Scratch queue that PausePhysics uses to rebuild PhysicsActionStack with its own actions
        /// at the front. It holds nothing between calls.
        /// </summary>
        public Queue<UnityEngine.Events.UnityAction> PhysicsActionShuffler { get; } =
            new Queue<UnityEngine.Events.UnityAction>(16);

        /// <summary>
        /// Deferred rigidbody actions drained in first-in-first-out order at the start of each
        /// FixedUpdateMe, so forces from animation events land inside a physics step.
        /// </summary>
        public Queue<UnityEngine.Events.UnityAction> PhysicsActionStack { get; } =
            new Queue<UnityEngine.Events.UnityAction>(16);

        /// <summary>
        /// While positive, FixedUpdateMe only counts it down and runs no queued physics actions.
        /// </summary>
        protected float PhysicsActionPauseTimer = 0f;

        [Header("Combat Stats")]
        public bool m_CanBlock;

        public bool m_CanDodge;
        public bool m_NoRetreat;
        public bool m_Grounded;
        public bool m_SkipIntroOnSpawn = false;

        [HideInInspector]
        public bool m_OnLedge;

        public LoadoutData[] m_Loadouts;
        /// <summary>
        /// Combo length per loadout, indexed modulo its length in Awake. A shorter array repeats
        /// its values.
        /// </summary>
        public int[] m_BasicComboLength;

        /// <summary>
        /// Optional per-loadout combat sizes, used only in Awake. Each index wraps modulo the array
        /// length, and an empty or missing array gives a CombatSize of 0.
        /// </summary>
        [SerializeField]
        private float[] m_CombatSize;

        /// <summary>
        /// Only its presence and length are checked, in SwapStalk. The clip actually swapped in
        /// comes from the loadout's AltRunAnimation.
        /// </summary>
        [SerializeField]
        private AnimationClip[] m_StalkAnimation;

        public Projectile[] m_Projectiles;
        public Sprite m_LifebarSprite;

        [Header("Other")]
        public SpritePalette m_ActivePalette;

        public SpritePaletteGroup m_PaletteGroup;
        public SpriteRenderer[] m_ChildRenderers;
        public bool m_NoBlobShadow;

        /// <summary>
        /// Snare slowdown fractions: x applies while moving left (negative input) and y while
        /// moving right. OnTriggerStay2D rebuilds it, and FixedUpdateMe zeroes it at the end of
        /// every step.
        /// </summary>
        protected float2 m_SnareMovementModifier;
        /// <summary>
        /// Holds at most four ground contacts, so IsGrounded averages the normals of no more than
        /// four contacts.
        /// </summary>
        protected ContactPoint2D[] m_GroundedResults = new ContactPoint2D[4];
        protected Vector2 m_GroundNormal = new Vector2(0, 1);

        /// <summary>
        /// Source of UIDs for characters without a network object. Each OnEnable takes the next
        /// number, so a re-enabled character gets a new UID.
        /// </summary>
        protected static uint m_UIDCounter = 65536;
        /// <summary>
        /// Registry of enabled characters keyed by m_UID. Timescale walks it to toggle
        /// interpolation, and onhit uses it to find the attacker that earns XP.
        /// </summary>
        protected static Dictionary<uint, Character> m_ActiveCharacters = new Dictionary<uint, Character>(100);
        /// <summary>
        /// Single-slot hit buffers, so casts keep only the first hit. Every cast first resets slot
        /// 0 to m_NullRaycast, so a miss never leaves a stale hit to be read.
        /// </summary>
        protected RaycastHit2D[] m_RaycastResults = new RaycastHit2D[1];
        protected RaycastHit2D[] m_LedgecastResults = new RaycastHit2D[1];
        protected RaycastHit2D m_NullRaycast = new RaycastHit2D();
        /// <summary>
        /// Original run clip of each loadout, captured in Awake after the override controllers are
        /// cloned. SwapStalk writes it back when stalking ends.
        /// </summary>
        protected AnimationClip[] m_DefaultRunAnimation;
        /// <summary>
        /// Set in Awake to the parent of this sprite object, which carries the rigidbody and
        /// collider. Movement, ladders and ledges reposition this transform rather than the sprite.
        /// </summary>
        protected Transform m_Transform;
        protected Rigidbody2D m_RigidBody;
        protected Animator m_Animator;
        protected SpriteRenderer m_Renderer;
        protected CapsuleCollider2D m_Collider;

        /// <summary>
        /// Null when playing offline. Setters that mirror state (guard, climbing, ledge, flip and
        /// so on) write to it only when this peer is the owner.
        /// </summary>
        public PlayerControllerNetworkObject networkObject;
        /// <summary>
        /// Animation UID last credited by onattack or PlayHitStop. Comparing it with the hitbox
        /// manager's current UID limits credit to one per attack animation.
        /// </summary>
        private int m_CurrentAnimationUID;
        private GameObject m_BloodPool;

        public virtual bool m_UseUpdate
        {
            get => false;
        }

        public virtual bool m_UseFixedUpdate
        {
            get => true;
        }

        public virtual bool m_UseLateUpdate
        {
            get => true;
        }

        public Transform Transform
        {
            get { return m_Transform; }
        }

        public Transform SpriteTransform { get; protected set; }
        [SerializeField, Tooltip("Don't touch this")]
        public float3 Forward = new float3(1, 0, 0);
        protected int m_CurrentLoadoutIndex = 0;
        protected float m_LadderPosition;
        public float Health
        {
            get { return m_Health; }
            set { m_Health = value; }
        }

        /// <summary>
        /// Captured from m_Health in Awake, so it is the serialized starting health.
        /// </summary>
        public float MaxHealth { get; protected set; }

        public float Stamina
        {
            get { return m_Stamina; }
            set { m_Stamina = value; }
        }

        public float GuardMeter
        {
            get { return m_GuardMeter; }
            set { m_GuardMeter = value; }
        }

        protected float m_Stamina;
        protected bool m_IsNearLadder;

        protected bool m_IsGuarding;
        protected int m_DefaultLayer;
        protected Color m_DefaultColor;
        /// <summary>
        /// Time of the last jump or dodge. Guard meter regen waits until 1 second after it.
        /// </summary>
        protected float m_LastActionTime;
        /// <summary>
        /// Set to 0.25 by EVENT_JUMP and counted down only while airborne. Until it expires, a held
        /// jump that is still rising keeps the normal gravity scale.
        /// </summary>
        protected float m_JumpTimer;

        public virtual Vector2 Velocity
        {
            get { return m_Velocity; }
        }

        /// <summary>
        /// Smoothed copy of the rigidbody velocity, blended in FixedUpdateMe. MovementSpeed returns
        /// the raw rigidbody velocity instead.
        /// </summary>
        protected Vector2 m_Velocity;

        public virtual bool CanTransform
        {
            get { return true; }
        }

        public Rigidbody2D RigidBody
        {
            get { return m_RigidBody; }
        }

        public CapsuleCollider2D Collider
        {
            get { return m_Collider; }
        }

        public float CombatSize { get; set; }

        /// <summary>
        /// Current velocity of the character
        /// </summary>
        public Vector2 MovementSpeed
        {
            get { return m_RigidBody.velocity; }
        }

        public Vector2 CapsuleOffset
        {
            get { return m_Loadouts[m_CurrentLoadoutIndex].CapsuleOffset; }
        }

        /// <summary>
        /// Denotes if a character can change their current heading from animation alone.
        /// </summary>
        public bool CanChangeDirection
        {
            get { return m_AnimationAllowDirectionChange; }
        }

        protected uint m_UID;

        public int CurrentLoadout
        {
            get { return m_CurrentLoadoutIndex; }
        }

        public int CurrentXP { get; protected set; }

        protected AbilityData[] m_EquippedAbilities;

        [SerializeField, HideInInspector, FriendlyName("Buffered Special")]
        protected bool m_BufferAbilityInput = false;

        public bool BufferAbilityInput
        {
            get => m_BufferAbilityInput;
            set => m_BufferAbilityInput = value;
        }

        /// <summary>
        /// Waits while BufferAbilityInput is true. CastAbilityWhenReady yields on it before
        /// casting.
        /// </summary>
        protected UnityEngine.WaitWhile m_AbilityInProgress;
        /// <summary>
        /// At most one buffered cast is pending. A new buffered cast stops and replaces it, and
        /// EVENT_CLEAR_INPUTS cancels it.
        /// </summary>
        protected UnityEngine.Coroutine m_BufferedAbility = null;

        /// <summary>
        /// Set by the _EVENT_SET_ONHIT_AUDIO animation event on the attacker. Victims play it from
        /// HitboxContact when struck or guarding.
        /// </summary>
        public FMODAudioEvent OnHitAudioEvent { get; protected set; } = null;

        protected CutsceneTriggers m_CutsceneTriggers;

        /// <summary>
        /// LateUpdateMe compares these public maps against the m_Prev copies. Any change made from
        /// outside is uploaded to the renderer the next late update.
        /// </summary>
        [HideInInspector]
        public Texture2D m_NormalMap = null;

        protected Texture2D m_PrevNormalMap = null;

        [HideInInspector]
        public Texture2D m_EmissionMap = null;

        protected Texture2D m_PrevEmissionMap = null;

        protected uint NetworkId
        {
            // Offline characters fall back to the local UID. This id travels in hit RPCs and is
            // looked up in m_ActiveCharacters to find the attacker.
            get => networkObject == null ? m_UID : networkObject.NetworkId;
        }

        public bool CanRetreat
        {
            get { return !m_OnLedge && !m_NoRetreat; }
        }

        public int SortingOrder
        {
            get => m_Renderer.sortingOrder;
            set
            {
                // Child renderers always sort one above the main sprite, so overlays draw on top
                // of the body.
                m_Renderer.sortingOrder = value;
                if (m_ChildRenderers != null)
                    for (int i = 0; i < m_ChildRenderers.Length; i++)
                        m_ChildRenderers[i].sortingOrder = value + 1;
            }
        }

        private HitboxManager m_HitboxManager;

        private float m_StanceOffset = 0;
        private float m_LastStanceChange = 0;

        /// <summary>
        /// Writes are accepted at most once per second, and the getter adds m_CombatDistance. A
        /// write at t=10 is kept, one at t=10.5 is ignored, and one at t=11.2 is kept. An offset of
        /// 0.5 reads back as 2.5 + 0.5 = 3.
        /// </summary>
        public float StanceOffset
        {
            get { return m_CombatDistance + m_StanceOffset; }
            set
            {
                float time = Time.time;
                if (time - m_LastStanceChange > 1)
                {
                    m_StanceOffset = value;
                    m_LastStanceChange = time;
                }
            }
        }

        /// <summary>
        /// The setter only sets the target. FixedUpdateMe blends m_Footing toward it at a rate of 4
        /// times the fixed delta, and the getter returns the blended value.
        /// </summary>
        private float m_Footing = 0;
        private float m_TargetFooting = 0;

        /// <summary>
        /// How much should the character's feet weigh down. Greater weight means more likely to sink
        /// Units are 1 unit = 1 pixel
        /// </summary>
        public float Footing
        {
            get { return m_Footing; }
            set { m_TargetFooting = value; }
        }

        [FriendlyName("Additional Poise")]
        [SerializeField, HideInInspector]
        private float m_Poise = 0;

        /// <summary>
        /// How much stagger resistance a character has
        /// </summary>
        public float Poise
        {
            // Compared against an attack's strength in onhit. A base of 1 plus 2 additional gives
            // 3, so strength 5 yields 3 - 5 = -2, which is a stagger.
            get { return (m_BasePoise + m_Poise); }
            set { m_Poise = value; }
        }

        /// <summary>
        /// Toggled by EVENT_SUPER_POISE. While set, hits that do not kill only push and shake the
        /// character, and snare is capped at 0.5 per side.
        /// </summary>
        public bool SuperPoise { get; protected set; } = false;

        /// <summary>
        /// Relates to the shuffle state of the character animator
        /// </summary>
        private bool m_Shuffle = false;

        public bool Shuffle
        {
            get { return m_Shuffle; }
            set
            {
                // The animator is only written when the value actually changes.
                if (value != m_Shuffle)
                {
                    m_Shuffle = value;
                    m_Animator.SetBool("shuffle", value);
                }
            }
        }

        /// <summary>
        /// When mirror is true flips the animation for the character
        /// </summary>
        private bool m_Mirror = false;

        public bool Mirror
        {
            get { return m_Mirror; }
            set
            {
                if (value != m_Mirror)
                {
                    m_Mirror = value;
                    m_Animator.SetBool("mirror", value);
                }
            }
        }

        /// <summary>
        /// Assigns the field and forwards the same value to the animator in a single expression, so
        /// the two never disagree.
        /// </summary>
        protected bool CanDodge
        {
            get => m_CanDodge;
            set => m_Animator.SetBool("candodge", m_CanDodge = value);
        }

        public bool CanBlock
        {
            get => m_CanBlock;
            set => m_Animator.SetBool("canblock", m_CanBlock = value);
        }

        /// <summary>
        /// When blocking is allowed, a guard request succeeds only while the meter is at least
        /// m_MaxGuardMeter times STAMINA_ACTION_COST, and otherwise resolves to false. Either way
        /// the animator, and the network field on owners, receive the final value.
        /// </summary>
        protected bool IsGuarding
        {
            get { return m_IsGuarding; }
            set
            {
                if (m_CanBlock)
                {
                    if (value && m_GuardMeter >= m_MaxGuardMeter * STAMINA_ACTION_COST)
                        m_IsGuarding = true;
                    else m_IsGuarding = false;

                    m_Animator.SetBool("guarding", m_IsGuarding);
                    if (networkObject != null)
                        if (networkObject.IsOwner)
                            networkObject.guard = m_IsGuarding;
                }
                else
                {
                    m_Animator.SetBool("guarding", m_IsGuarding = false);
                    if (networkObject != null)
                        if (networkObject.IsOwner)
                            networkObject.guard = m_IsGuarding;
                }
            }
        }

        /// <summary>
        /// Bookkeeping for onguard: the time of the last blocked hit and the current per-block
        /// meter cost, which shrinks on consecutive blocks.
        /// </summary>
        private float m_LastGuard;
        private float m_GuardValue;

        protected virtual float AnimVelocityX
        {
            get => m_Animator.GetFloat("xVelocity");
            set => m_Animator.SetFloat("xVelocity", value);
        }

        /// <summary>
        /// Character is currently not interactable
        /// </summary>
        public bool KnockedDown { get; protected set; }

        public bool KnockedBack
        {
            get { return m_KnockbackLockTimer > 0f; }
            protected set
            {
                if (value)
                {
                    m_KnockbackLockTimer = 0.25f;
                    m_Animator.SetTrigger("knockback");
                }
                else
                {
                    m_KnockbackLockTimer = 0;
                }
            }
        }

        private bool m_IsClimbing = false;

        /// <summary>
        /// Is the player currently climbing?
        /// </summary>
        public bool IsClimbing
        {
            get { return m_IsClimbing; }
            // Entering a climb moves the body to the Ladder layer, snaps x to the position stored
            // by LadderEnter, and zeroes velocity and gravity. Leaving restores the default layer
            // and sets gravity to 1.5, which the next airborne or grounded step overwrites.
            // Repeating the current value changes no physics but still writes the network flag.
            set
            {
                if (m_IsClimbing && !value)
                {
                    m_Transform.gameObject.layer = m_DefaultLayer;
                    m_RigidBody.gravityScale = 1.5f;
                    m_Animator.SetBool("climbing", value);
                }
                else if (!m_IsClimbing && value)
                {
                    m_Transform.gameObject.layer = LayerMask.NameToLayer("Ladder");
                    m_Transform.position = new Vector3(m_LadderPosition, m_Transform.position.y, m_Transform.position.z);
                    m_RigidBody.velocity = Vector2.zero;
                    m_RigidBody.gravityScale = 0;
                    m_Animator.SetBool("climbing", value);
                }

                if (networkObject != null)
                    if (networkObject.IsOwner)
                        networkObject.climbing = value;
                m_IsClimbing = value;
            }
        }

        private bool m_LedgeCaught = false;
        protected INPUTFLAG m_LedgeDetachDirection;
        protected INPUTFLAG m_LedgeClimbDirection;
        private float m_LedgeBreakTime;

        /// <summary>
        /// Releasing the ledge stores the time. The grab scan in FixedUpdateMe waits 1 second after
        /// it, so a character that just let go does not re-grab the same ledge at once.
        /// </summary>
        public bool LedgeCaught
        {
            get => m_LedgeCaught;
            set
            {
                m_Animator.SetBool("ledge", m_LedgeCaught = value);
                if (!value) m_LedgeBreakTime = Time.time;
                if (networkObject != null)
                    if (networkObject.IsOwner)
                        networkObject.ledge = value;
            }
        }

        /// <summary>
        /// Kept only as an animator bool, so the animator's value is the single copy of this state.
        /// </summary>
        protected bool JumpCancelReady
        {
            get => m_Animator.GetBool("cancel");
            set => m_Animator.SetBool("cancel", value);
        }

        protected bool AttackCancelReady
        {
            get => m_Animator.GetBool("atkcancel");
            set => m_Animator.SetBool("atkcancel", value);
        }

        private bool m_AttackHit;

        /// <summary>
        /// Setting true also fires the atkhit trigger. Setting false only clears the field.
        /// </summary>
        protected bool AttackHit
        {
            get => m_AttackHit;
            set
            {
                if ((m_AttackHit = value))
                    m_Animator.SetTrigger("atkhit");
            }
        }

        public bool UpAction
        {
            get { return m_Animator.GetBool("upaction"); }
            set
            {
                m_Animator.SetBool("upaction", value);
                if (networkObject != null)
                    if (networkObject.IsOwner)
                        networkObject.upaction = value;
            }
        }

        public bool QueueForDestroy { get; set; }

        private bool m_DownAction = false;

        /// <summary>
        /// Writes happen only on change, and owners also mirror the value to the network object.
        /// </summary>
        public virtual bool DownAction
        {
            get { return m_DownAction; }
            set
            {
                if (m_DownAction != value)
                {
                    if (networkObject != null && networkObject.IsOwner)
                        networkObject.downaction = m_DownAction = value;
                    else m_DownAction = value;
                }
            }
        }

        private int m_TempLayer;
        private bool m_Passable;

        /// <summary>
        /// Allows flagging of a player to collide with passable platforms. 
        /// This is a TIMEBOUND SETTING. Where if you are not grounded you cannot become impassable.
        /// </summary>
        public bool IsPassable
        {
            get { return m_Passable; }
            protected set
            {
                int LAYER = m_RigidBody.gameObject.layer;
                m_Passable = LAYER == 17;
                if (m_Passable != value)
                {
                    if (value)
                    {
                        m_TempLayer = LAYER;
                        m_RigidBody.gameObject.layer = 17;
                        m_Passable = true;
                    }
                    else
                    {
                        var CBounds = m_Collider.bounds;
                        m_RaycastResults[0] = m_NullRaycast;
                        // Lets the ray report a platform it starts inside, which is exactly the
                        // overlap that must block the switch back.
                        Physics2D.queriesStartInColliders = true;
                        if (Physics2D.Raycast(CBounds.center + new Vector3(0, CBounds.extents.y, 0), Vector2.down,
                            m_PassableFilter, m_RaycastResults, CBounds.size.y) == 0)
                        {
                            m_RigidBody.gameObject.layer = m_TempLayer;
                            m_Passable = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// LateUpdateMe resets it to 1 every frame. Anything that wants to scale movement has to
        /// set it again before each fixed step.
        /// </summary>
        public float MovementModifier { get; set; }

        protected float m_PlaybackSpeed = 1f;

        public float PlaybackSpeed
        {
            get => m_PlaybackSpeed;
            // A value of exactly 1 means "default" and maps to m_DefaultPlaybackSpeed; any other
            // value is used as given. With a default of 1.2, setting 1 plays at 1.2 and setting 0
            // freezes the animator.
            set => m_Animator.speed = m_PlaybackSpeed = (value == 1 ? m_DefaultPlaybackSpeed : value);
        }

        protected float m_DefaultPlaybackSpeed = 1f;

        protected bool m_IsHeld;

        public bool IsHeld
        {
            get => m_IsHeld;
            set => m_Animator.SetBool("held", m_IsHeld = value);
        }

        /// <summary>
        /// Logical facing. The rendered flip is this value inverted while Mirror is true, and the
        /// getter returns the rendered flip.
        /// </summary>
        [SerializeField, Tooltip("Don't touch this")] private bool m_FlipX;

        public bool FlipX
        {
            get { return m_Renderer.flipX; }
            set
            {
                m_FlipX = value;
                bool flip = Mirror ? !value : value;
                m_Renderer.flipX = flip;
                if (m_ChildRenderers != null)
                {
                    for (int c = 0; c < m_ChildRenderers.Length; c++)
                    {
                        m_ChildRenderers[c].flipX = flip;
                    }
                }

                // Forward follows the logical facing, so mirrored animations do not reverse it.
                Forward.x = m_FlipX ? -1 : 1;
                if (networkObject != null)
                    if (networkObject.IsOwner)
                        networkObject.flipx = value;
            }
        }

        /// <summary>
        /// Created on the first spawned character in CastAbility and appended to on every later
        /// spawn.
        /// </summary>
        public List<Character> Minions { get; protected set; } = null;

        protected bool m_StalkEnabled;
        public LayerMask m_GroundLayer;

        public Animator Animator
        {
            get => m_Animator;
        }

        protected GameObjectEntity m_Entity;
        private ContactFilter2D m_TerrainFilter;
        /// <summary>
        /// Static filter built once in the m_BlackTex setup block of Awake. IsPassable and the
        /// ground and ledge casts use it to exclude or detect the passable layers.
        /// </summary>
        private static ContactFilter2D m_PassableFilter;

        private static float m_Timescale = 1;

        /// <summary>
        /// Crossing below 1 turns on interpolation for every registered character's rigidbody, and
        /// crossing back to 1 or more turns it off. Changes that stay on the same side leave
        /// interpolation alone. Time.timeScale is always updated.
        /// </summary>
        public static float Timescale
        {
            get => m_Timescale;
            set
            {
                if (m_Timescale >= 1 && value < 1)
                {
                    foreach (var KVP in m_ActiveCharacters) KVP.Value.m_RigidBody.interpolation = RigidbodyInterpolation2D.Interpolate;
                }
                else if (m_Timescale < 1 && value >= 1)
                {
                    foreach (var KVP in m_ActiveCharacters) KVP.Value.m_RigidBody.interpolation = RigidbodyInterpolation2D.None;
                }

                Time.timeScale = m_Timescale = value;
            }
        }

        public INPUTFLAG InputState { get; set; }

        public CustomYieldInstruction YieldUntilGrounded { get; private set; }
        /// <summary>
        /// Shared yield objects are reused by every coroutine, so waiting allocates nothing new.
        /// </summary>
        private static readonly WaitForSeconds m_BleedTimer = new WaitForSeconds(1.15f);
        private static readonly WaitForSeconds m_InactiveTimer = new WaitForSeconds(4f);
        /// <summary>
        /// xFlip mirrors projectile origins and directions when the sprite is flipped. yFlip is
        /// applied to the lantern direction.
        /// </summary>
        private static readonly Vector2 xFlip = new Vector2(-1, 1);
        private static readonly Vector2 yFlip = new Vector2(1, -1);
        WaitForSeconds m_Tenth = new WaitForSeconds(0.1f);

        WaitForSeconds m_HitStopDuration = new WaitForSeconds(0.15833f);
        WaitForSeconds m_GuardStopDuration = new WaitForSeconds(0.23749499f);
        /// <summary>
        /// Waits until EVENT_HITSTOP_TRIGGER has recorded an animation UID at least as new as the
        /// hitbox manager's current one.
        /// </summary>
        WaitUntil m_HitstopTrigger;
        Coroutine m_HitstopWaiting;
        private int m_HitstopPlayback = 0;
        bool WaitUntilGrounded() => m_Grounded;

        public UnityEngine.Events.UnityAction<Character> OnDeath { get; set; }
        public virtual IInteractable CurrentInteractable { get; set; }

        private bool m_IsDisguised = false;

        public virtual bool IsDisguised
        {
            get => m_IsDisguised;
            // Dropping a disguise calls SwapStalk while the flag is still set, so it resets the
            // disguise's run clip. It then force-reapplies the current own loadout and palette and
            // marks suspicion 1. Turning a disguise on only sets the flag; EVENT_SET_DISGUISE does
            // the swap.
            protected set
            {
                if (value != m_IsDisguised)
                {
                    if (!value)
                    {
                        SwapStalk(false);
                        m_IsDisguised = false;
                        SetLoadout(m_CurrentLoadoutIndex, true);
                        ApplyPalette(m_Renderer, m_ActivePalette);
                        this.UpdateEntityData<DisguiseData>(new DisguiseData {Suspicion = 1});
                    }
                    else m_IsDisguised = true;
                }
            }
        }

        public virtual int Keys { get; set; }

        protected virtual void Awake()
        {
            // The static passable filter is built inside this one-time block, so it exists once
            // the first character has woken.
            if (m_BlackTex == null)
            {
                m_BlackTex = new Texture2D(1, 1);
                m_BlackTex.SetPixel(0, 0, Color.black);
                m_BlackTex.Apply();

                m_PassableFilter = new ContactFilter2D();
                m_PassableFilter.useLayerMask = true;
                // Bits 15 and 16 make a mask of those two layers.
                m_PassableFilter.layerMask = (1 << 15) + (1 << 16);
            }

            if (m_BumpTex == null)
            {
                m_BumpTex = new Texture2D(1, 1);
                m_BumpTex.SetPixel(0, 0, new Color(0.5f, 0.5f, 1.0f, 1f));
                m_BumpTex.Apply();
            }

            // Registers the character id as a named audio parameter. Dynamic FMOD parameters and
            // dynamic alert ranges look values up in this dictionary.
            m_AudioParameters.Add("cID", (int) m_ID);
            MaxHealth = m_Health;
            SpriteTransform = transform;
            // The sprite object is a child of the physics root, which is why the rigidbody and
            // collider are fetched from the parent.
            m_Transform = SpriteTransform.parent;
            m_CutsceneTriggers = GetComponent<CutsceneTriggers>();
            m_RigidBody = GetComponentInParent<Rigidbody2D>();
            m_Animator = GetComponent<Animator>();
            m_Renderer = GetComponent<SpriteRenderer>();
            m_Collider = GetComponentInParent<CapsuleCollider2D>();
            m_Entity = GetComponent<GameObjectEntity>();
            m_HitboxManager = GetComponent<HitboxManager>();

            m_DefaultLayer = gameObject.layer;
            m_TerrainFilter.useLayerMask = true;
            m_TerrainFilter.layerMask = m_GroundLayer;
            // Only contacts whose normal lies between 30 and 150 degrees count as ground. A flat
            // floor normal at 90 degrees and a 45 degree slope pass, while vertical walls at 0 or
            // 180 degrees do not.
            m_TerrainFilter.useNormalAngle = true;
            m_TerrainFilter.minNormalAngle = 30f;
            m_TerrainFilter.maxNormalAngle = 150f;
            m_DefaultColor = m_Renderer.color;
            Stamina = m_MaxStamina;
            m_GuardMeter = m_MaxGuardMeter;

            // m_HitboxManager is read when the wait is polled, so it must exist on this object.
            m_HitstopTrigger = new WaitUntil(() => m_HitstopPlayback >= m_HitboxManager.CurrentAnimationUID);
            YieldUntilGrounded = new WaitUntil(WaitUntilGrounded);
            m_AbilityInProgress = new WaitWhile(() => BufferAbilityInput);

            m_DefaultRunAnimation = new AnimationClip[m_Loadouts.Length];
            for (int i = 0; i < m_Loadouts.Length; i++)
            {
                // Each loadout asset is cloned and given its own copy of the override controller.
                // Later clip swaps, such as stalk runs and special placeholders, then change only
                // this character's copy.
                m_Loadouts[i] = Instantiate(m_Loadouts[i]);
                var OVERRIDES = new List<KeyValuePair<AnimationClip, AnimationClip>>(m_Loadouts[i].AnimatorOverride.overridesCount);
                var NEWOVERRIDES = new AnimatorOverrideController(m_Loadouts[i].AnimatorOverride);
                m_Loadouts[i].AnimatorOverride.GetOverrides(OVERRIDES);
                NEWOVERRIDES.ApplyOverrides(OVERRIDES);
                m_Loadouts[i].AnimatorOverride = NEWOVERRIDES;
                // Stores the clip currently in the run slot so SwapStalk can restore it.
                m_DefaultRunAnimation[i] = m_Loadouts[i].AnimatorOverride["Hunter_Sword_Run"];
            }

            // Always starts on loadout 0. The combo count index wraps if the combo array is
            // shorter than the loadouts.
            m_Animator.runtimeAnimatorController = m_Loadouts[m_CurrentLoadoutIndex = 0].AnimatorOverride;
            m_Animator.SetInteger("combocount", m_BasicComboLength[m_CurrentLoadoutIndex % m_BasicComboLength.Length]);

            // Re-assigns through the setters to push the serialized flags into the animator.
            CanDodge = m_CanDodge;
            CanBlock = m_CanBlock;
            if (m_CombatSize != null && m_CombatSize.Length > 0)
                CombatSize = m_CombatSize[m_CurrentLoadoutIndex % m_CombatSize.Length];
            else CombatSize = 0f;

            if (m_ActivePalette != null)
            {
                ApplyPalette(m_Renderer, m_ActivePalette);
                if (m_ChildRenderers != null)
                {
                    for (int i = 0; i < m_ChildRenderers.Length; i++)
                    {
                        Character.ApplyPalette(m_ChildRenderers[i], m_ActivePalette);
                        UpdateLightingData(m_ChildRenderers[i], null, null);
                    }
                }
            }

            // Starts the main renderer on the flat normal and black emission fallbacks.
            UpdateLightingData((LightingData) null);

            if (!m_NoBlobShadow) BlobShadow.Instantiate(this);
            this.UpdateEntityData<LocationData>(new LocationData());
            this.UpdateEntityData<MoraleData>(new MoraleData {Value = 100});
            // Reads the team from the entity's shared TeamData, so m_Entity and its entity must
            // already exist at this point.
            this.UpdateEntityData<MoraleAura>(new MoraleAura {Delta = 0.5f, Range = 10, Team = GetEntitySharedData<TeamData>(m_Entity.EntityManager, m_Entity.Entity).Value});
            this.UpdateEntityData<VisibilityData>(new VisibilityData());
            this.UpdateEntityData<DurationUnseenData>(new DurationUnseenData());
        }

        /// <summary>
        /// Reads the renderer's existing property block first so textures set elsewhere, such as
        /// the normal and emission maps, survive the palette change.
        /// </summary>
        protected static void ApplyPalette(SpriteRenderer renderer, SpritePalette palette)
        {
            MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(propertyBlock);
            propertyBlock.SetTexture("_SwapTex", palette.Texture);
            renderer.SetPropertyBlock(propertyBlock);
        }

        protected virtual void Start()
        {
            if (m_SkipIntroOnSpawn) m_Animator.Play("Idle");
        }

        protected virtual void OnEnable()
        {
            // Networked characters keep their current m_UID. Offline ones draw a fresh id before
            // being registered under it.
            UpdateManager.AddItem(this);
            if (networkObject == null)
                m_UID = ++m_UIDCounter;
            m_ActiveCharacters[m_UID] = this;
        }

        protected virtual void OnDisable()
        {
            UpdateManager.RemoveItem(this);
            m_ActiveCharacters.Remove(m_UID);
        }

        protected Vector2 m_JoystickInput;

        public float2 JoystickInput
        {
            get { return m_JoystickInput; }
            set { m_JoystickInput = value; }
        }

        protected float m_DangerInput;

        /// <summary>
        /// Each read decays the stored value 10% toward zero and snaps it to 0 once it is below
        /// 0.15. FixedUpdateMe reads it twice per step when nonzero: a value set to 3 becomes 2.7
        /// at the test and 2.43 when used, clamped to 1. About 29 reads, roughly 15 fixed steps,
        /// bring it to 0.
        /// </summary>
        public float DangerInput
        {
            get => (m_DangerInput = Math.abs(m_DangerInput) < 0.15f ? 0f : Math.lerp(m_DangerInput, 0, 0.1f));
            set => m_DangerInput = value;
        }

        /// <summary>
        /// Passable while holding down or while rising in the air, so a character can drop through
        /// platforms or jump up through them. Otherwise the setter tries to become solid again.
        /// </summary>
        protected void SetPassableMode()
        {
            if (DownAction || (m_RigidBody.velocity.y > 0 && !m_Grounded))
            {
                IsPassable = true;
            }
            else IsPassable = false;
        }

        /// <summary>
        /// A value of 1 goes through the setter. Anything else restores the saved layer
        /// immediately, skipping the overlap check the setter performs.
        /// </summary>
        public void ForcePassableMode(int passable)
        {
            if (passable == 1)
                IsPassable = true;
            else if (IsPassable)
            {
                m_RigidBody.gameObject.layer = m_TempLayer;
                m_Passable = false;
            }
        }

        /// <summary>
        /// Airborne time is clamped to 0..1, and grounded means below 0.15. lastGroundedFrame is a
        /// counter clamped to 0..7 that moves down on contact and up in the air.
        /// </summary>
        protected float m_TimeAirborne = 0;
        protected int lastGroundedFrame = 0;

        /// <summary>
        /// With terrain contacts, it averages their normals and cuts airborne time by 0.25 per
        /// step. After EVENT_JUMP sets it to 1, landing reads 0.75, 0.5, 0.25 and then 0, so
        /// grounded returns true on the fourth contact step. Without contacts it casts downward and
        /// adds the fixed delta each step. At 0.02 s per step, walking off an edge stays grounded
        /// for 7 steps (0.14) and turns airborne on the 8th (0.16).
        /// </summary>
        protected bool IsGrounded()
        {
            int contacts = m_RigidBody.GetContacts(m_TerrainFilter, m_GroundedResults);
            //Had to reintroduce contacts as I was getting snagged below platform. Might recreate the conjoined collider circumstance.
            if (contacts > 0)
            {
                Vector2 cumulativeNormal = Vector2.zero;
                for (int i = 0; i < contacts; i++)
                {
                    cumulativeNormal += m_GroundedResults[i].normal;
                }

                m_GroundNormal = cumulativeNormal / contacts;
                m_TimeAirborne = Math.clamp(m_TimeAirborne - 0.25f, 0, 1);
                lastGroundedFrame = Math.clamp(lastGroundedFrame - 1, 0, 7);
            }
            else
            {
                if (!LedgeCaught)
                {
                    Physics2D.queriesStartInColliders = false;
                    m_RaycastResults[0] = m_NullRaycast;
                    if (IsPassable)
                    {
                        // While passable, the layers being passed through are removed from the
                        // mask, so they are not taken as ground. The mask is restored right after
                        // the cast.
                        int savedLayerMask = m_TerrainFilter.layerMask;
                        m_TerrainFilter.layerMask &= ~m_PassableFilter.layerMask;
                        Physics2D.Raycast(m_Collider.bounds.center, Vector2.down, m_TerrainFilter,
                            m_RaycastResults, m_Collider.bounds.size.y + 0.1f);
                        m_TerrainFilter.layerMask = savedLayerMask;
                    }
                    else Physics2D.Raycast(m_Collider.bounds.center, Vector2.down, m_TerrainFilter,
                        m_RaycastResults, m_Collider.bounds.size.y + 0.1f);

                    if (m_RaycastResults[0].collider != null)
                    {
                        m_GroundNormal = m_RaycastResults[0].normal;
                        // Only within 0.1 s of leaving contact does this pull the body down toward
                        // the ray hit, at 4 units per second, keeping the feet on steps and
                        // downward slopes.
                        if (m_TimeAirborne < 0.1f)
                            m_Transform.position =
                                Vector3.MoveTowards(m_Transform.position,
                                    new Vector3(m_Transform.position.x, m_RaycastResults[0].point.y,
                                        m_Transform.position.z),
                                    4 * Time.fixedDeltaTime);
                    }
                }

                m_TimeAirborne = Math.clamp(m_TimeAirborne + Time.fixedDeltaTime, 0, 1);
                lastGroundedFrame = Math.clamp(lastGroundedFrame + 1, 0, 7);
            }

            return m_TimeAirborne < 0.15f;
        }

        public virtual void UpdateMe()
        {
        }

        /// <summary>
        /// Re-uploads the maps if the public fields were changed since the last upload, then resets
        /// MovementModifier so it lasts only one frame.
        /// </summary>
        public virtual void LateUpdateMe()
        {
            if (m_PrevNormalMap != m_NormalMap || m_PrevEmissionMap != m_EmissionMap)
                this.UpdateLightingData(m_NormalMap, m_EmissionMap);

            MovementModifier = 1f;
        }

        public virtual void FixedUpdateMe()
        {
            float dTime = Time.fixedDeltaTime;
            float time = Time.time;
            m_KnockbackLockTimer -= dTime;
            // Maps how closely velocity points straight down onto 0..1: falling straight down
            // gives 1, rising straight up gives 0, and sideways or zero velocity gives 0.5.
            m_Animator.SetFloat("yKnockDot",
                Mathf.InverseLerp(-1, 1, math.dot(new float2(0, -1), math.normalizesafe((float2) m_RigidBody.velocity))));


            if (networkObject == null || networkObject.IsOwner)
            {
                // Only the owner, or an offline character, falls to its death below y = -15. It
                // does so through a self-inflicted 9999 damage hit, which runs the normal death
                // path.
                if (m_Transform.position.y <= -15 && m_Health > 0)
                {
                    // Dead.
                    OnHitReceived(9999, 0, Vector2.zero, this);
                }
            }

            // The first action that PausePhysics queues sets the timer, so the drain loop stops
            // right after it. The resume action then waits until the timer has run out.
            if (PhysicsActionPauseTimer > 0) PhysicsActionPauseTimer -= dTime;
            else while (PhysicsActionStack.Count > 0 && PhysicsActionPauseTimer <= 0)
                    PhysicsActionStack.Dequeue().Invoke();

            // The body is only ever moved down, and only when footing shrinks. If m_Footing blends
            // from 0.4 toward 0.2 and becomes 0.39, deltaOffset is 0.01 and the body lowers by
            // 0.01. Growing footing instead enlarges the grounded collider below.
            float deltaOffset = m_Footing;
            m_Footing = Math.lerp(m_Footing, m_TargetFooting, dTime * 4);
            deltaOffset -= m_Footing;
            if (deltaOffset > 0)
                m_Transform.position = new Vector3(m_Transform.position.x,
                    m_Transform.position.y - deltaOffset,
                    m_Transform.position.z);

            // Speeding up horizontally blends at 1.5 times the delta, and slowing down blends at 4
            // times, so the smoothed value lags more when accelerating.
            m_Velocity = Vector2.Lerp(m_Velocity, RigidBody.velocity,
                dTime * (Math.abs(m_Velocity.x) < Math.abs(RigidBody.velocity.x) ? 1.5f : 4));

            // Non-owners take their state from the network and skip the rest of the local
            // simulation, including meter and movement updates.
            if (networkObject != null)
                if (this.NetworkUpdate())
                    return;

            //restrict attack stat
            if (IsGuarding)
            {
                float guardValue = m_GuardMeter;
                // The local guardValue is not used further. Guarding ends once the meter reaches
                // zero.
                m_GuardMeter -= dTime * GUARD_DECAY_RATE;
                if (m_GuardMeter <= 0)
                    IsGuarding = false;
            }
            else
            {
                // Stamina regains 1/30 per second while not guarding and not buffering an ability,
                // so a full bar of 1 takes 30 seconds.
                if (Time.time - m_LastActionTime > 1) m_GuardMeter += dTime * GUARD_REGEN_RATE;
                if (!m_BufferAbilityInput)
                    Stamina += dTime / 30;
            }

            if (IsDisguised)
            {
                // A disguise drains 0.2 stamina per second. Combined with the 1/30 regen, a full
                // bar of 1 lasts about 6 seconds before the disguise drops.
                Stamina -= dTime * 0.2f;
                if (Stamina <= 0) IsDisguised = false;
            }

            m_GuardMeter = Mathf.Clamp(m_GuardMeter, 0, m_MaxGuardMeter);
            Stamina = Mathf.Clamp(Stamina, 0, m_MaxStamina);

            if (IsClimbing)
            {
                float ClimbSpeed = m_JoystickInput.y;
                // Climbing moves 4 units per second per unit of vertical input and bypasses the
                // rigidbody.
                m_Transform.position += new Vector3(0, m_JoystickInput.y * 4 * Time.deltaTime);
                m_Animator.SetFloat("yVelocity", ClimbSpeed);
            }
            else
            {
                // A decaying DangerInput overrides the joystick, clamped to a unit push, until it
                // snaps to zero.
                float movedir = DangerInput == 0 ? m_JoystickInput.x : math.clamp(DangerInput, -1, 1);
                bool jumped = checkflag(InputState, INPUTFLAG.JUMP);
                // While hanging, pushing toward the wall counts as up, so the animator can climb
                // the ledge.
                UpAction = checkflag(InputState, INPUTFLAG.UP) || (LedgeCaught && checkflag(InputState, m_LedgeClimbDirection));
                DownAction = checkflag(InputState, INPUTFLAG.DOWN);
                // For a left push of -1 with a snare x of 0.15, movement becomes -0.85.
                movedir *= 1f - (movedir < 0 ? m_SnareMovementModifier.x : m_SnareMovementModifier.y);
                // Built fresh each step to ignore triggers. The ledge casts use it, and the
                // hanging branch narrows its mask without touching the shared filters.
                ContactFilter2D groundFilter = new ContactFilter2D();
                groundFilter.SetLayerMask(m_GroundLayer);
                groundFilter.useTriggers = false;
                groundFilter.useLayerMask = true;

                // Grounding is computed before SetPassableMode because the passable decision reads
                // m_Grounded.
                m_Grounded = IsGrounded();
                SetPassableMode();

                if (!LedgeCaught)
                {
                    if (m_Grounded)
                    {
                        m_RigidBody.gravityScale = m_NormalGravity;
                        // Turns the ground normal into a surface tangent, so ground force follows
                        // slopes. A flat normal (0, 1) gives (1, 0), and a normal of (-0.6, 0.8)
                        // gives (0.8, 0.6), pushing right movement up the slope.
                        float2 groundAxis =
                            Math.normalize(new float2(Mathf.Abs(m_GroundNormal.y), -m_GroundNormal.x));
                        // Lifts the collider only when body height plus footing is under 1. A body
                        // 2 high with footing 0 gives max(0, -1) = 0.
                        Vector2 footingOffset = new Vector2(0, Math.max(0, 1 - (m_BodySize.y + Footing)));
                        m_Collider.offset = m_Loadouts[m_CurrentLoadoutIndex].CapsuleOffset + footingOffset;
                        // On the ground the capsule is 0.75 wider, and its height includes the
                        // current footing.
                        m_Collider.size = new Vector2(m_BodySize.x + 0.75f, m_BodySize.y + Footing);
                        m_RigidBody.drag = m_GroundDrag;
                        m_RigidBody.AddForce(groundAxis * movedir * m_GroundSpeed * m_AnimationMovementModifier *
                                             MovementModifier);
                    }
                    else
                    {
                        // Falling gravity applies once the jump timer has expired and either jump
                        // is released or the body is already descending. Positive vertical input
                        // adds up to 2: a falling scale of 5, a multiplier of 1 and an input of
                        // 0.5 give 6.
                        if ((m_JumpTimer -= dTime) <= 0 && (!jumped || m_RigidBody.velocity.y < 0))
                            m_RigidBody.gravityScale = m_FallingGravity *
                                                       m_Loadouts[m_CurrentLoadoutIndex]
                                                           .FallingGravityMultiplier +
                                                       Math.max(0, m_JoystickInput.y * 2);
                        else
                            m_RigidBody.gravityScale =
                                m_NormalGravity + Math.max(0, m_JoystickInput.y * 2);

                        // Airborne enemies use a fixed offset of (0, 0.5) instead of the loadout's
                        // capsule offset.
                        if (this is Enemy)
                        {
                            m_Collider.offset = new Vector2(0, 0.5f);
                            m_Collider.size = new Vector2(m_BodySize.x, m_BodySize.y);
                        }
                        else
                        {
                            m_Collider.offset = m_Loadouts[m_CurrentLoadoutIndex].CapsuleOffset;
                            m_Collider.size = new Vector2(m_BodySize.x, m_BodySize.y);
                        }

                        m_RigidBody.drag = m_AirDrag;
                        if (!KnockedDown)
                        {
                            Vector2 direction = FlipX ? Vector2.left : Vector2.right;
                            m_RigidBody.AddForce(new Vector2(movedir * m_AirSpeed * m_AnimationMovementModifier *
                                                             MovementModifier, 0));
                            // A ledge scan needs 1 second since the last release, no hard rising
                            // jump (jump held with vertical speed above 2 and horizontal speed of
                            // 2 or more blocks it), and no down input. UID parity must match frame
                            // parity, so a character with UID 65537 scans only on odd fixed
                            // frames.
                            if (time - m_LedgeBreakTime > 1 &&
                                (!jumped || m_RigidBody.velocity.y <= 2 ||
                                 Math.abs(m_RigidBody.velocity.x) < 2) && !DownAction &&
                                m_UID % 2 ==
                                UpdateManager.FixedFrameCount %
                                2) // half scan frequency every physics frame.
                            {
                                m_RaycastResults[0] = m_NullRaycast;
                                // Passable characters may detect geometry their casts start
                                // inside.
                                Physics2D.queriesStartInColliders = IsPassable;
                                // A 0.25 by 1 box swept forward from the collider centre, up to
                                // body width plus 0.5, must hit a wall first.
                                if (Physics2D.BoxCast(m_Transform.position + (Vector3) m_Collider.offset,
                                    new Vector2(0.25f, 1.0f), 0, direction, groundFilter, m_RaycastResults,
                                    m_BodySize.x + 0.5f) > 0)
                                {
                                    m_LedgecastResults[0] = m_NullRaycast;
                                    // A ray dropped 1 unit from a point beyond the wall, one unit
                                    // above the collider centre, finds the top surface of the
                                    // ledge.
                                    if (Physics2D.Raycast(
                                        m_Transform.position + (Vector3) direction * (m_BodySize.x + 0.5f) +
                                        (Vector3) m_Collider.offset + Vector3.up, Vector2.down, groundFilter,
                                        m_LedgecastResults, 1.0f) > 0)
                                    {
                                        // The hang position sits half a body width back from the
                                        // wall hit, at the height of the ledge top.
                                        Vector3 ledgePosition = new Vector3(
                                            m_RaycastResults[0].point.x - direction.x * m_BodySize.x / 2,
                                            m_LedgecastResults[0].point.y, m_Transform.position.z);
                                        // A forward ray at head height must be clear, proving the
                                        // wall ends below that point rather than continuing
                                        // upward.
                                        if (Physics2D.Raycast(
                                            m_Transform.position + (Vector3) m_Collider.offset + Vector3.up,
                                            direction, groundFilter, m_LedgecastResults, m_BodySize.x + 0.5f) == 0)
                                        {
                                            // Pushing away from the wall detaches, and pushing
                                            // toward it climbs.
                                            if (FlipX)
                                            {
                                                m_LedgeDetachDirection = INPUTFLAG.RIGHT;
                                                m_LedgeClimbDirection = INPUTFLAG.LEFT;
                                            }
                                            else
                                            {
                                                m_LedgeDetachDirection = INPUTFLAG.LEFT;
                                                m_LedgeClimbDirection = INPUTFLAG.RIGHT;
                                            }

                                            LedgeCaught = true;
                                            m_TimeAirborne = 0;
                                            lastGroundedFrame = 0;
                                            // Hanging holds the body still with no gravity. The
                                            // hanging branch keeps velocity at zero every step.
                                            m_RigidBody.gravityScale = 0;
                                            m_RigidBody.velocity =
                                                Vector2.zero;
                                            m_RigidBody.angularVelocity = 0;
                                            m_Transform.position = ledgePosition;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    m_RigidBody.velocity = Vector2.zero;
                    // The ledge is released by a knockdown, or by down or away input while
                    // direction changes are allowed. Falling gravity resumes at once.
                    if (KnockedDown || (CanChangeDirection && (checkflag(InputState, INPUTFLAG.DOWN) ||
                                                               checkflag(InputState, m_LedgeDetachDirection))))
                    {
                        LedgeCaught = false;
                        m_RigidBody.gravityScale = m_FallingGravity *
                                                   m_Loadouts[m_CurrentLoadoutIndex].FallingGravityMultiplier;
                    }
                    else
                    {
                        Physics2D.queriesStartInColliders = true;
                        m_RaycastResults[0] = m_NullRaycast;
                        // Passable layers are removed so a platform the body hangs beside is not
                        // mistaken for ground beneath it.
                        groundFilter.layerMask.value &= ~(m_PassableFilter.layerMask);
                        // Ground within half the collider height below its centre means the
                        // character is standing, so the hang ends as a landing.
                        if (Physics2D.Raycast(m_Collider.bounds.center, Vector2.down, groundFilter,
                            m_RaycastResults,
                            m_Collider.bounds.extents.y) > 0)
                        {
                            LedgeCaught = false;
                            m_RigidBody.gravityScale = m_FallingGravity *
                                                       m_Loadouts[m_CurrentLoadoutIndex].FallingGravityMultiplier;
                            m_Grounded = true;
                            m_TimeAirborne = 0;
                            lastGroundedFrame = 0;
                        }
                    }
                }

                AnimVelocityX = Mathf.Abs(movedir);
                // The sign of xMirror carries the Mirror state, and its magnitude carries the
                // movement amount.
                m_Animator.SetFloat("xMirror", Mirror ? Mathf.Abs(movedir) : -Mathf.Abs(movedir));

                // The animator sees the character as airborne for the whole knockback window.
                if (!KnockedBack) m_Animator.SetBool("grounded", m_Grounded);
                else m_Animator.SetBool("grounded", false);
            }

            // Cleared after use. The trigger callbacks that follow the physics step rebuild it
            // before the next FixedUpdateMe reads it.
            m_SnareMovementModifier = new float2(0, 0);
        }

        /// <summary>
        /// Applies force to a rigidbody to acheive some cosnant target velocity. Will not be instant and requires multiple frames to calculate.
        /// Respects mass of the object, so higher mass may not be able to accelerate to the desired velocity dependig on the force applied
        /// Vector2 velocity: The desired velocity vector to ultimetly reach
        /// float force: The force to apply when calculating acceleration to new velocity
        /// ForceMode2D mode: Force is applied in a specific mode. Impulse force is applied instantly and changes linearity.
        /// </summary>
        private void ApplyForceToReachVelocity(Vector2 velocity, float force = 1, ForceMode2D mode = ForceMode2D.Force)
        {
            // Zero force or a zero target does nothing. The target is padded by 0.2 times drag
            // along its own direction, and force is clamped to plus or minus mass over the fixed
            // delta.
            if (force == 0 || velocity.magnitude == 0)
                return;

            velocity += velocity.normalized * 0.2f * m_RigidBody.drag;
            force = Mathf.Clamp(force, -m_RigidBody.mass / Time.fixedDeltaTime, m_RigidBody.mass / Time.fixedDeltaTime);
            if (m_RigidBody.velocity.magnitude == 0)
            {
                m_RigidBody.AddForce(velocity * force, mode);
            }
            else
            {
                // Pushes only the part still missing along the target. With zero drag, a target of
                // (10, 0) and a current velocity of (4, 0) give a projection of (4, 0), so (6, 0)
                // times force is applied.
                Vector2 velocityProjection =
                    velocity.normalized * Vector3.Dot(velocity, m_RigidBody.velocity) / velocity.magnitude;
                m_RigidBody.AddForce((velocity - velocityProjection) * force, mode);
            }
        }

        /// <summary>
        /// A climbing character keeps its facing, and inputs under 0.05 in magnitude are ignored.
        /// Negative input faces left and positive faces right, unless an animation has locked
        /// direction.
        /// </summary>
        public virtual void UpdateDirection()
        {
            if (IsClimbing) return;
            if (Math.abs(m_JoystickInput.x) >= 0.05f && m_AnimationAllowDirectionChange)
            {
                if (m_JoystickInput.x <= 0.05f && !FlipX) FlipX = true;
                else if (m_JoystickInput.x >= 0.05f && FlipX) FlipX = false;
            }
        }

        protected bool checkflag(INPUTFLAG state, INPUTFLAG flags)
        {
            // Every bit in flags must be present. A state of JUMP|UP passes JUMP but fails
            // JUMP|DOWN.
            return (state & flags) == flags;
        }

        protected bool checkstate(INPUTFLAG state, INPUTFLAG flags)
        {
            // Also passes when the flags are held in the current InputState, so a modifier held
            // earlier counts for a later press.
            return ((state & flags) == flags) || ((InputState & flags) == flags);
        }

        /// <summary>
        /// Shows the flash colour for one frame, a half blend back to the default for the next
        /// frame, then the default colour.
        /// </summary>
        private IEnumerator HitEffect(Color color)
        {
            float time = 0;
            m_Renderer.color = color;
            yield return null;
            SetColor(Color.Lerp(color, m_DefaultColor, 0.5f));
            yield return null;
            m_Renderer.color = m_DefaultColor;
        }

        public void SetColor(Color color)
        {
            m_Renderer.color = color;
        }

        /// <summary>
        /// Returns false with a default entity and a null manager when this object has no
        /// GameObjectEntity.
        /// </summary>
        public bool GetEntity(out Entity entity, out EntityManager manager)
        {
            if (m_Entity != null)
            {
                entity = m_Entity.Entity;
                manager = m_Entity.EntityManager;
                return true;
            }

            entity = new Entity();
            manager = null;
            return false;
        }

        /// <summary>
        /// Missing components read as a default struct. The parameterless overloads assume m_Entity
        /// is present.
        /// </summary>
        public T GetEntityData<T>() where T : struct, IComponentData =>
            GetEntityData<T>(m_Entity.EntityManager, m_Entity.Entity);

        public T GetEntityData<T>(EntityManager manager, Entity entity) where T : struct, IComponentData
        {
            if (manager.HasComponent<T>(entity))
                return manager.GetComponentData<T>(entity);

            return new T();
        }

        public bool TryGetEntityData<T>(out T data) where T : struct, IComponentData =>
            TryGetEntityData<T>(m_Entity.EntityManager, m_Entity.Entity, out data);

        /// <summary>
        /// Reports whether the component existed and yields a default struct when it did not.
        /// </summary>
        public bool TryGetEntityData<T>(EntityManager manager, Entity entity, out T data) where T : struct, IComponentData
        {
            bool hasComponent;
            if (hasComponent = manager.HasComponent<T>(entity))
                data = manager.GetComponentData<T>(entity);
            else data = new T();
            return hasComponent;
        }       

        public T GetEntitySharedData<T>() where T : struct, ISharedComponentData =>
            GetEntitySharedData<T>(m_Entity.EntityManager, m_Entity.Entity);

        public T GetEntitySharedData<T>(EntityManager manager, Entity entity) where T : struct, ISharedComponentData
        {
            if (manager.HasComponent<T>(entity))
                return manager.GetSharedComponentData<T>(entity);

            return new T();
        }
       

        public T GetEntityComponent<T>() where T : Component =>
            GetEntityComponent<T>(m_Entity.EntityManager, m_Entity.Entity);

        public T GetEntityComponent<T>(EntityManager manager, Entity entity) where T : Component
        {
            if (manager.HasComponent<T>(entity))
                return manager.GetComponentObject<T>(entity);
            return null;
        }

        /// <summary>
        /// Updates the component when present and adds it otherwise.
        /// </summary>
        public void UpdateEntityData<T>(EntityManager manager, Entity entity, T data) where T : struct, IComponentData
        {
            if (manager.HasComponent<T>(entity))
                manager.SetComponentData<T>(entity, data);
            else
                manager.AddComponentData(entity, data);
        }

        public void UpdateEntityData<T>(T data) where T : struct, IComponentData
        {
            EntityManager manager;
            Entity entity;
            if (GetEntity(out entity, out manager))
            {
                if (manager.HasComponent<T>(entity))
                    manager.SetComponentData(entity, data);
                else
                    manager.AddComponentData(entity, data);
            }
        }

        /// <summary>
        /// Shared components are only added when addIfMissing is true; by default a missing one is
        /// left absent.
        /// </summary>
        public void UpdateSharedEntityData<T>(T data, bool addIfMissing = false) where T : struct, ISharedComponentData
        {
            EntityManager manager;
            Entity entity;
            if (GetEntity(out entity, out manager))
            {
                if (manager.HasComponent<T>(entity))
                    manager.SetSharedComponentData(entity, data);
                else if (addIfMissing) manager.AddSharedComponentData(entity, data);
            }
        }

        public void RemoveEntityData<T>() where T : struct
        {
            if (GetEntity(out Entity entity, out EntityManager manager))
                if (manager.HasComponent<T>(entity))
                    manager.RemoveComponent<T>(entity);
        }

        /// <summary>
        /// Rebuilds the queue so two new actions run before everything already queued. The first
        /// sets the pause timer, zeroes velocity and goes kinematic. The second restores the
        /// velocity captured at call time and goes dynamic. Since the first sets the timer, the
        /// drain stops between them and resumes after the pause.
        /// </summary>
        protected void PausePhysics(float time)
        {
            Vector2 cachedVelocity = m_RigidBody.velocity;
            PhysicsActionShuffler.Clear();
            PhysicsActionShuffler.Enqueue(() =>
            {
                PhysicsActionPauseTimer = time;
                m_RigidBody.velocity = Vector2.zero;
                m_RigidBody.bodyType = RigidbodyType2D.Kinematic;
            });
            PhysicsActionShuffler.Enqueue(() =>
            {
                m_RigidBody.velocity = cachedVelocity;
                m_RigidBody.bodyType = RigidbodyType2D.Dynamic;
            });
            while (PhysicsActionStack.Count > 0) PhysicsActionShuffler.Enqueue(PhysicsActionStack.Dequeue());
            while (PhysicsActionShuffler.Count > 0) PhysicsActionStack.Enqueue(PhysicsActionShuffler.Dequeue());
        }
        
        /// <summary>
        /// Returns the stored event once and clears it, so the event is played only once.
        /// </summary>
        public FMODAudioEvent ConsumeAudioEvent()
        {
            var eventData = OnHitAudioEvent;
            OnHitAudioEvent = null;
            return eventData;
        }

        /// <summary>
        /// Requires the id to be within the equipped list, the character to be grounded, and the
        /// ability's own CanCast check to pass.
        /// </summary>
        public bool CanCastAbility(int id) =>
            id < m_EquippedAbilities.Length && m_Grounded && m_EquippedAbilities[id].CanCast(this);

        protected IEnumerator CastAbilityWhenReady(int id)
        {
            // Resumes once buffering is switched off, so the cast then takes the animation path.
            yield return m_AbilityInProgress;
            CastAbility(id);
        }
        
        /// <summary>
        /// Three paths. Spawn abilities, when grounded, create their objects, spend APCost and
        /// return at once. Otherwise, while buffering is on, the cast is deferred to a coroutine
        /// and returns null. Otherwise the disguise drops and the ability's clips are written into
        /// placeholder slots with their triggers.
        /// </summary>
        protected virtual AbilityData CastAbility(int id)
        {
            if (id >= m_EquippedAbilities.Length)
            {
                Debug.LogError("Unable to cast ability:" + id + " as the ID is longer than the amount of registered abilities");
                return null;
            }

            var ability = m_EquippedAbilities[id];
            if (ability.SpawnOnCast && ability.SpawnObject != null && m_Grounded)
            {
                // The integer Random.Range excludes its maximum, so a minimum of 1 and a maximum
                // of 3 spawn one or two objects.
                int spawnCount = Random.Range(ability.MinSpawnCount, ability.MaxSpawnCount);
                for (int i = 0; i < spawnCount; i++)
                {
                    GameObject spawned = Instantiate(ability.SpawnObject,
                        m_Transform.position + new Vector3(
                            Random.Range(-ability.SpawnDistance, ability.SpawnDistance),
                            0), Quaternion.identity);
                    SpriteRenderer SR = spawned.GetComponentInChildren<SpriteRenderer>();
                    // Spawned objects face the caster's way, and any spawned character is tracked
                    // in Minions.
                    Character character = spawned.GetComponentInChildren<Character>();
                    if (SR != null)
                        SR.flipX = FlipX;
                    if (character != null)
                    {
                        if (Minions == null) Minions = new List<Character>();
                        Minions.Add(character);
                    }
                }

                Stamina -= ability.APCost;
                return ability;
            }

            if (m_BufferAbilityInput)
            {
                if (m_BufferedAbility != null)
                {
                    StopCoroutine(m_BufferedAbility);
                    m_BufferedAbility = null;
                }

                m_BufferedAbility = StartCoroutine(CastAbilityWhenReady(id));
                return null;
            }

            if (id < m_EquippedAbilities.Length)
            {
                IsDisguised = false;
                if (ability.IntroAnimation != null)
                {
                    // The clip is written into this character's cloned override controller, so
                    // other instances keep their placeholders.
                    m_Loadouts[m_CurrentLoadoutIndex].AnimatorOverride["Placeholder_Special_Intro"] = ability.IntroAnimation;
                    m_Animator.SetTrigger("specialintro");
                }
                else m_Animator.ResetTrigger("specialintro");

                if (ability.OutroAnimation != null)
                {
                    m_Loadouts[m_CurrentLoadoutIndex].AnimatorOverride["Placeholder_Special_Outro"] = ability.OutroAnimation;
                    m_Animator.SetTrigger("specialoutro");
                }
                else m_Animator.ResetTrigger("specialoutro");

                if (ability.Animation != null)
                {
                    m_Animator.SetTrigger("special");
                    switch (ability.Type)
                    {
                        case AbilityData.AbilityType.VELOCITY:
                            m_Loadouts[m_CurrentLoadoutIndex].AnimatorOverride["Placeholder_Special_Velocity"] = ability.Animation;
                            m_Animator.SetTrigger("specialvelocity");
                            break;

                        default:
                            // Ids map to triggers special1 to special8 (id 0 gives special1), the
                            // same set that EVENT_CLEAR_INPUTS resets.
                            m_Animator.SetTrigger("special" + (id + 1).ToString("0"));
                            break;
                    }
                }

                return ability;
            }

            return null;
        }

        protected virtual void Interact()
        {
            CurrentInteractable?.Interact(this); //Can be null
        }

        /// <summary>
        /// Uses the same team-to-layer numbers as EVENT_SET_LAYER. Any other team gives layer 0.
        /// </summary>
        public static int GetLayerFromTeam(TEAM team)
        {
            switch (team)
            {
                case TEAM.HUNTER:
                    return 9;
                case TEAM.MONSTER:
                    return 8;
                case TEAM.NEUTRAL:
                    return 12;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Owner-only, and ignored while guarding or disabled. The else-if chain sets priority:
        /// loadout change, interact, left-modifier abilities 0 to 3, right-modifier abilities 4 to
        /// 7, grounded jump, light attack, heavy attack, guard, dodge, then ladder input. Accepted
        /// actions are broadcast to other peers as RPC 7 carrying the raw input, and input()
        /// replays them there.
        /// </summary>
        public virtual void InputListener(INPUTFLAG thisInput)
        {
            if (networkObject != null)
                if (!networkObject.IsOwner)
                    return;
            if (IsGuarding) return;
            if (!enabled) return;
            bool shout = false;
            if (checkflag(thisInput, INPUTFLAG.NEGATIVE))
            {
                if (shout)
                    SendRPC(7, Receivers.Others, new object[] {(int) thisInput});
            }
            else
            {
                // checkstate lets modifiers and transform held in InputState combine with the
                // current press.
                if (checkstate(thisInput, INPUTFLAG.TRANSFORM))
                {
                    if (m_Loadouts.Length > 1 && CanTransform)
                    {
                        m_Animator.SetTrigger("loadout");
                        shout = true;
                    }
                }
                else if (checkstate(thisInput, INPUTFLAG.DPAD_UP))
                {
                    Interact();
                    shout = true;
                }
                else if (checkstate(thisInput, INPUTFLAG.LSHIFT))
                {
                    if (checkflag(thisInput, INPUTFLAG.BASICATTACK))
                    {
                        if (CanCastAbility(0))
                        {
                            CastAbility(0);
                            shout = true;
                        }
                    }
                    else if (checkflag(thisInput, INPUTFLAG.HEAVYATTACK))
                    {
                        if (CanCastAbility(1))
                        {
                            CastAbility(1);
                            shout = true;
                        }
                    }
                    else if (checkflag(thisInput, INPUTFLAG.JUMP))
                    {
                        if (CanCastAbility(2))
                        {
                            CastAbility(2);
                            shout = true;
                        }
                    }
                    else if (checkflag(thisInput, INPUTFLAG.DODGE))
                    {
                        if (CanCastAbility(3))
                        {
                            CastAbility(3);
                            shout = true;
                        }
                    }
                }
                else if (checkstate(thisInput, INPUTFLAG.RSHIFT))
                {
                    if (checkflag(thisInput, INPUTFLAG.BASICATTACK))
                    {
                        if (CanCastAbility(4))
                        {
                            CastAbility(4);
                            shout = true;
                        }
                    }
                    else if (checkflag(thisInput, INPUTFLAG.HEAVYATTACK))
                    {
                        if (CanCastAbility(5))
                        {
                            CastAbility(5);
                            shout = true;
                        }
                    }
                    else if (checkflag(thisInput, INPUTFLAG.JUMP))
                    {
                        if (CanCastAbility(6))
                        {
                            CastAbility(6);
                            shout = true;
                        }
                    }
                    else if (checkflag(thisInput, INPUTFLAG.DODGE))
                    {
                        if (CanCastAbility(7))
                        {
                            CastAbility(7);
                            shout = true;
                        }
                    }
                }
                else if (checkflag(thisInput, INPUTFLAG.JUMP) && m_Grounded)
                {
                    m_LastActionTime = Time.time;
                    IsClimbing = false;
                    m_Animator.SetTrigger("jump");
                    shout = true;
                }
                else if (checkflag(thisInput, INPUTFLAG.BASICATTACK))
                {
                    m_Animator.SetTrigger("attack");
                    shout = true;
                }
                else if (checkflag(thisInput, INPUTFLAG.HEAVYATTACK))
                {
                    m_Animator.SetTrigger("heavyattack");
                    shout = true;
                }
                else if (checkflag(thisInput, INPUTFLAG.GUARD))
                {
                    // A disguise that cannot block drops before guarding. Guard is not broadcast
                    // here because its state travels in the network guard field.
                    if (IsDisguised && !CanBlock) IsDisguised = false;
                    IsGuarding = true;
                }
                else if (checkflag(thisInput, INPUTFLAG.DODGE))
                {
                    float currentTime = Time.time;
                    if (IsDisguised && !CanDodge) IsDisguised = false;
                    // A dodge needs the same guard meter threshold as starting a guard.
                    if (m_GuardMeter >= m_MaxGuardMeter * STAMINA_ACTION_COST)
                    {
                        m_Animator.SetTrigger("dodge");
                        m_LastActionTime = currentTime;
                        shout = true;
                    }
                }
                else if (m_IsNearLadder)
                {
                    if (IsClimbing && (checkflag(thisInput, INPUTFLAG.LEFT) || checkflag(thisInput, INPUTFLAG.RIGHT)))
                    {
                        IsClimbing = false;
                    }
                    else if (checkflag(thisInput, INPUTFLAG.UP) || checkflag(thisInput, INPUTFLAG.DOWN))
                    {
                        IsClimbing = true;
                    }
                }

                if (shout)
                    SendRPC(7, Receivers.Others, new object[] {(int) thisInput});
            }
        }

        protected virtual void InputChanged(INPUTFLAG currentState)
        {
            if (networkObject != null)
                if (!networkObject.IsOwner)
                    return;
            // Releasing the guard input ends guarding. The animator's guarding bool stands for the
            // current state.
            if (m_Animator.GetBool("guarding") && !checkflag(currentState, INPUTFLAG.GUARD))
            {
                IsGuarding = false;
            }
        }

        protected void SendRPC(byte methodId, Receivers receivers, params object[] args)
        {
            // Offline this sends nothing.
            if (networkObject != null)
                networkObject.SendRpc(methodId, receivers, args);
        }

        /// <summary>
        /// The owner publishes position and velocity, then returns false so local simulation
        /// continues. Remote copies adopt the position and flags through the setters, which do not
        /// write back because they are not the owner. They recompute grounding locally and return
        /// true so the caller skips its own simulation.
        /// </summary>
        protected bool NetworkUpdate()
        {
            if (networkObject.IsOwner)
            {
                networkObject.position = m_Transform.position;
                networkObject.velocity = m_RigidBody.velocity;
                return false;
            }

            m_Transform.position = networkObject.position;
            m_Grounded = IsGrounded();
            SetPassableMode();
            IsGuarding = networkObject.guard;
            IsClimbing = networkObject.climbing;
            UpAction = networkObject.upaction;
            DownAction = networkObject.downaction;
            LedgeCaught = networkObject.ledge;
            FlipX = networkObject.flipx;
            AnimVelocityX = Mathf.Min(1, Mathf.Abs(networkObject.velocity.x));
            m_Animator.SetBool("grounded", m_Grounded);
            return true;
        }

        public void attack(RpcArgs args)
        {
            // RPC handlers queue their work with MainThreadManager.Run, so Unity objects are only
            // touched on the main thread.
            MainThreadManager.Run(() => m_Animator.SetTrigger("attack"));
        }

        public void jump(RpcArgs args)
        {
            MainThreadManager.Run(() =>
            {
                IsClimbing = false;
                m_Animator.SetTrigger("jump");
            });
        }

        public void input(RpcArgs args)
        {
            // Arguments are read before queueing, in the order the sender packed them.
            INPUTFLAG state = (INPUTFLAG) args.GetNext<int>();
            MainThreadManager.Run(() =>
            {
                if (checkflag(state, INPUTFLAG.BASICATTACK))
                    m_Animator.SetTrigger("attack");
                else if (checkflag(state, INPUTFLAG.HEAVYATTACK))
                    m_Animator.SetTrigger("heavyattack");
                else if (checkflag(state, INPUTFLAG.JUMP))
                    m_Animator.SetTrigger("jump");
                else if (checkflag(state, INPUTFLAG.TRANSFORM))
                    m_Animator.runtimeAnimatorController =
                        m_Loadouts[m_CurrentLoadoutIndex = (m_CurrentLoadoutIndex + 1) % m_Loadouts.Length]
                            .AnimatorOverride;
                else if (checkflag(state, INPUTFLAG.DODGE))
                    m_Animator.SetTrigger("dodge");
            });
        }

        /// <summary>
        /// Credits at most once per attack animation: gains the stamina, fires atkhit, queues a
        /// Hitstop that waits for the animation's hitstop event, and raises morale by 5 for allies
        /// in line of sight.
        /// </summary>
        public void onattack(RpcArgs args)
        {
            float apgain = args.GetNext<float>();
            MainThreadManager.Run(() =>
            {
                //Ensures one activation per attack animation is recorded
                if (m_HitboxManager.CurrentAnimationUID != m_CurrentAnimationUID)
                {
                    Stamina += apgain;
                    AttackHit = true;
                    StartCoroutine(Hitstop());
                    m_CurrentAnimationUID = m_HitboxManager.CurrentAnimationUID;
                    CastMoraleEvent(5, MoraleEventData.CONDITION.NEED_LOS | MoraleEventData.CONDITION.SHARE_TEAM | MoraleEventData.CONDITION.AFFECT_SELF);
                }
            });
        }

        public void onhit(RpcArgs args)
        {
            // Arguments are read in the order OnHitReceived packs them: damage, strength, force,
            // attacker id.
            float damage = args.GetNext<float>();
            float strength = args.GetNext<float>();
            Vector2 force = args.GetNext<Vector2>();
            uint id = args.GetNext<uint>();
            MainThreadManager.Run(() =>
            {
                float healthBefore = m_Health;
                // Characters with the MONSTER id take half damage.
                m_Health -= m_ID == CharacterID.MONSTER ? damage / 2f : damage;
                if (damage > 0)
                {
                    if (IsDisguised) IsDisguised = false;
                }

                // Airborne targets receive half the force.
                if (!m_Grounded) force *= 0.5f;
                // The result picks the reaction tier. With Poise 1, strength 5 gives -4 and a
                // knockback, strength 2 gives -1 and a stagger, and strength 0.5 gives 0.5 and
                // only a push with hitstop.
                float resultant = Poise - strength;
                if (m_Health > 0)
                {
                    if (SuperPoise)
                    {
                        // Only the downward part of vertical force is kept, so a super-poised
                        // character is never lifted.
                        m_RigidBody.AddForce(new Vector2(force.x / 2, Mathf.Min(0, force.y)));
                        StartCoroutine(HitShake());
                    }
                    else if (resultant <= -3)
                    {
                        if (m_Grounded && force.y < 0) m_Animator.Play("Knockback Land");
                        else KnockedBack = true;
                        m_RigidBody.velocity = Vector2.zero;
                        m_RigidBody.AddForce(force);
                    }
                    else if (resultant <= 0)
                    {
                        if (!KnockedDown)
                        {
                            m_Animator.SetTrigger("stagger");
                            StartCoroutine(HitstopNow());
                        }

                        if (!m_Grounded) m_RigidBody.velocity = Vector2.zero;
                        m_RigidBody.AddForce(new Vector2(force.x, Mathf.Min(0, force.y)));
                    }
                    else
                    {
                        m_RigidBody.AddForce(new Vector2(force.x / 2, Mathf.Min(0, force.y)));
                        StartCoroutine(HitstopNow());
                    }

                    // Only hits of more than 10 damage lower nearby allies' morale.
                    if (damage > 10)
                        CastMoraleEvent(-5, MoraleEventData.CONDITION.NEED_LOS | MoraleEventData.CONDITION.SHARE_TEAM | MoraleEventData.CONDITION.AFFECT_SELF);
                }
                else
                {
                    // A lethal hit from a strong enough blow throws the body. Otherwise the
                    // character dies in place after a hitstop.
                    if (!SuperPoise && resultant <= -3)
                    {
                        if (m_Grounded && force.y < 0) m_Animator.Play("Knockback Land Dead");
                        else
                        {
                            KnockedBack = true;
                            m_Animator.SetTrigger("die");
                        }

                        m_RigidBody.velocity = Vector2.zero;
                        m_RigidBody.AddForce(force);
                    }
                    else
                    {
                        StartCoroutine(HitstopNow());
                        m_Animator.SetTrigger("die");
                    }

                    // Only the hit that first takes health from above zero runs the death
                    // bookkeeping, so further hits on a corpse do not repeat it.
                    if (healthBefore > 0)
                    {
                        gameObject.layer = LayerMask.NameToLayer("NoCollide");
                        CastMoraleEvent(-20, MoraleEventData.CONDITION.NEED_LOS | MoraleEventData.CONDITION.SHARE_TEAM | MoraleEventData.CONDITION.TRIGGER_TEST);
                        // A self-inflicted death, where the attacker id equals this UID, does not
                        // wait for the body to land before bleeding.
                        StartCoroutine(Bleed(!(m_UID == id)));
                        CircleCollider2D blockSneakCollider =
                            GetComponent<CircleCollider2D>();
                        if (blockSneakCollider != null) blockSneakCollider.enabled = false;

                        // Unknown ids leave the attacker null, and non-player attackers fail the
                        // cast, so only a registered player earns the XP.
                        m_ActiveCharacters.TryGetValue(id, out var attacker);
                        var player = attacker as PlayerController;
                        if (player != null)
                            player.CurrentXP = math.clamp(player.CurrentXP + m_BaseXP, 0, player.m_XpToTransform);
                    }
                }

                // Every hit, lethal or not, gets the overbright flash.
                StartCoroutine(HitEffect(new Color(5f, 5f, 5f, 1f)));
            });
        }

        /// <summary>
        /// Runs the death sequence: release any ledge, notify OnDeath, and tag DeceasedData, which
        /// EVENT_ABSORB_BODY searches for. After 1.15 s, and after landing if required, it spawns
        /// the blood pool one unit down and unfreezes a paralysed animator. Four seconds later it
        /// stops animating, leaves the update loop and removes the body from physics.
        /// </summary>
        protected virtual IEnumerator Bleed(bool waitForGround = true)
        {
            LedgeCaught = false;
            OnDeath?.Invoke(this);
            this.UpdateEntityData(new DeceasedData());
            yield return m_BleedTimer;
            if (waitForGround) yield return YieldUntilGrounded;
            m_BloodPool = EffectSpawner.PlayHitEffect(7, m_Transform.position - Vector3.up, SortingOrder - 1, Shuffle ? !FlipX : FlipX, false);
            if (PlaybackSpeed == 0) PlaybackSpeed = 1f;
            yield return m_InactiveTimer;
            m_Animator.enabled = false;
            UpdateManager.RemoveItem(this);
            m_RigidBody.isKinematic = true;
            m_Collider.enabled = false;
            m_RigidBody.simulated = false;
        }

        IEnumerator Slide()
        {
            yield return m_Tenth;
            // Emits the slide effect every tenth of a second while movement is locked and
            // horizontal speed is over 1.
            while (m_AnimationMovementModifier == 0 && Math.abs(RigidBody.velocity.x) > 1)
            {
                EffectSpawner.PlayHitEffect(5, m_Collider.bounds.min, SortingOrder + 1, FlipX);
                yield return m_Tenth;
            }
        }

        public void onguard(RpcArgs args)
        {
            Vector2 direction = args.GetNext<Vector2>();
            Vector2 force = args.GetNext<Vector2>();
            MainThreadManager.Run(() =>
            {
                float now = Time.time;
                // A gap of more than 5 seconds resets the per-block cost to its full value.
                if (now - m_LastGuard > 5) 
                    m_GuardValue = GUARD_ACTION_COST;
                // Forces stronger than 400 keep their horizontal part with a vertical push of 400
                // away from the attacker. Weaker ones become a flat 400 push along the direction
                // away from the attacker.
                m_RigidBody.AddForce(Math.abs(force.x) > 400
                    ? new Vector2(force.x, direction.y * 400)
                    : direction * 400);
                // With a cost of 0.1 and a max meter of 1, the first block gains 0.2 stamina and
                // loses 0.1 meter. A second block within 5 seconds gains 0.18 and loses 0.09.
                Stamina = math.clamp((Stamina + STAMINA_ACTION_COST * (m_GuardValue / GUARD_ACTION_COST)), 0, m_MaxStamina);
                m_GuardMeter =
                    math.clamp(m_GuardMeter - m_MaxGuardMeter * m_GuardValue, 0, m_MaxGuardMeter);

                m_Animator.SetTrigger("guardhit");
                StartCoroutine(HitstopNow());

                m_GuardValue = math.clamp(m_GuardValue - 0.01f, 0.01f, GUARD_ACTION_COST);
                m_LastGuard = now;
            });
        }

        public AnimatorStateInfo CurrentAnimationState() => m_Animator.GetCurrentAnimatorStateInfo(0);
        public void Stagger() => m_Animator.Play("Stagger");
        public void ChangeLoadout() => SetLoadout(m_CurrentLoadoutIndex + 1);

        /// <summary>
        /// Negative indices are ignored, and others wrap modulo the loadout count. The
        /// non-short-circuit `|` still reapplies the same index when force is set. With three
        /// loadouts, ChangeLoadout from index 2 lands on 0.
        /// </summary>
        public void SetLoadout(int index, bool force = false)
        {
            if (index < 0) return;
            index %= m_Loadouts.Length;
            if (index != m_CurrentLoadoutIndex | force)
            {
                // Stalk is turned off before the controller changes, so the outgoing loadout gets
                // its default run clip back.
                SwapStalk(false);
                var loadout = m_Loadouts[index];
                m_BodySize = loadout.BodySize; 
                m_Animator.runtimeAnimatorController = loadout.AnimatorOverride;
                m_Animator.SetInteger("combocount", loadout.BasicComboLength);
                CombatSize = loadout.CombatSize;
                m_CurrentLoadoutIndex = index;
                CanBlock = loadout.CanBlock;
                CanDodge = loadout.CanDodge;
            }
        }

        /// <summary>
        /// Applies a loadout asset supplied by an animation event without changing
        /// m_CurrentLoadoutIndex or stalk state. A non-loadout parameter is ignored.
        /// </summary>
        public void EVENT_SET_LOADOUT(AnimationEvent e)
        {
            LoadoutData loadout = e.objectReferenceParameter as LoadoutData;
            if (loadout == null) return;
            m_BodySize = loadout.BodySize;
            m_Animator.runtimeAnimatorController = loadout.AnimatorOverride;
            m_Animator.SetInteger("combocount", loadout.BasicComboLength);
            CombatSize = loadout.CombatSize;
            CanBlock = loadout.CanBlock;
            CanDodge = loadout.CanDodge;
            if (this is PlayerController player)
                player.OnLoadoutChange(loadout.name);
        }

        /// <summary>
        /// Updates the team only if the entity already has TeamData, since addIfMissing stays
        /// false.
        /// </summary>
        public void EVENT_SET_TEAM(int team) => this.UpdateSharedEntityData(new TeamData {Value = (TEAM) team});

        /// <summary>
        /// With no asset attached, the current identity is cloned again, and with no identity
        /// either, nothing happens. The chosen identity's loadouts get private override controllers
        /// as in Awake, and their run clips are stored in RunAnimation, which must be at least as
        /// long as Loadout. Loadout 0 is then applied with the morph clip played through the outro
        /// placeholder, the team layer and palette are set, and suspicion starts at 0.
        /// </summary>
        public void EVENT_SET_DISGUISE(AnimationEvent e)
        {
            DisguiseConfigData data = e.objectReferenceParameter as DisguiseConfigData;
            if (data == null)
            {
                if (m_Identity == null) return;
                m_Identity = data = Instantiate(m_Identity);
            }
            else m_Identity = data = Instantiate(data);

            for (int i = 0; i < data.Loadout.Length; i++)
            {
                data.Loadout[i] = Instantiate(data.Loadout[i]);
                var OVERRIDES = new List<KeyValuePair<AnimationClip, AnimationClip>>(data.Loadout[i].AnimatorOverride.overridesCount);
                var NEWOVERRIDES = new AnimatorOverrideController(data.Loadout[i].AnimatorOverride);
                data.Loadout[i].AnimatorOverride.GetOverrides(OVERRIDES);
                NEWOVERRIDES.ApplyOverrides(OVERRIDES);
                data.Loadout[i].AnimatorOverride = NEWOVERRIDES;
                data.RunAnimation[i] = data.Loadout[i].AnimatorOverride["Hunter_Sword_Run"];
            }

            // Called before the disguise flag is set, so it resets this character's own loadout
            // run clip.
            SwapStalk(false);
            this.UpdateEntityData(new DisguiseData {Team = data.Team, Suspicion = 0});
            EVENT_SET_LAYER(data.Team);
            m_BodySize = data.Loadout[0].BodySize;
            data.Loadout[0].AnimatorOverride["Placeholder_Special_Outro"] = data.MorphAnimation;
            m_Animator.runtimeAnimatorController = data.Loadout[0].AnimatorOverride;
            m_Animator.SetTrigger("specialoutro");
            m_Animator.SetInteger("combocount", data.Loadout[0].BasicComboLength);
            CombatSize = data.Loadout[0].CombatSize;
            CanBlock = data.Loadout[0].CanBlock;
            CanDodge = data.Loadout[0].CanDodge;
            IsDisguised = true;
            ApplyPalette(m_Renderer, data.Palette);

            if (this is PlayerController player)
                player.OnLoadoutChange(data.Loadout[0].name);
        }

        /// <summary>
        /// Searches every entity tagged DeceasedData, halving vertical distance so height counts
        /// half. The first body within 1 unit is taken at once; otherwise the nearest under 5 is
        /// chosen. A body 3 across and 2 up scores sqrt(9 + 1), about 3.16, so it qualifies.
        /// </summary>
        public void EVENT_ABSORB_BODY()
        {
            var em = m_Entity.EntityManager;
            NativeArray<Entity> allEntities = em.GetAllEntities( Allocator.Temp);
            float2 position = (Vector2) Transform.position;
            float nearestDistance = 5;
            int index = -1;
            position.y /= 2;
            for (int i = 0; i < allEntities.Length; i++)
            {
                Entity e = allEntities[i];
                if (!em.HasComponent<DeceasedData>(e)) continue;
                Unity.Mathematics.float3 OTHERPOS = em.GetComponentData<Position>(e).Value;
                OTHERPOS.y /= 2;
                float dist;
                
                if ((dist = Math.distance(position, OTHERPOS.xy)) <= 1)
                {
                    index = i;
                    break;
                }
                if (dist < nearestDistance)
                {
                    index = i;
                    nearestDistance = dist;
                }
            }

            // Only bodies that carry an Enemy component object can be absorbed, and the entity
            // array is disposed on both paths.
            if (index >= 0 && em.HasComponent<Enemy>(allEntities[index]))
            {
                var enemy = em.GetComponentObject<Enemy>(allEntities[index]);
                allEntities.Dispose();
                var projectile = Instantiate(m_Loadouts[m_CurrentLoadoutIndex].Projectiles[1],
                    enemy.Transform.position, Quaternion.identity);
                projectile.GetComponent<AssignPalette>()?.SetPalette(m_ActivePalette);
                projectile.GetComponent<Renderer>().sortingOrder = enemy.SortingOrder + 1;
                // The identity copy and the destruction of the body are deferred to the spawned
                // projectile's animation action.
                projectile.GetComponent<ScriptableAnimationAction>().Action = () =>
                {
                    m_Identity = enemy.m_Identity;
                    Destroy(enemy.Transform.gameObject);
                };
                StartCoroutine(CleanupBlood(enemy.m_BloodPool?.GetComponent<SpriteRenderer>()));
                EVENT_SPEND_AP(1);
            }
            else
                allEntities.Dispose();
        }

        /// <summary>
        /// Fades the blood sprite's alpha from 1 to 0 over one second of frames, then destroys it.
        /// A missing sprite ends at once.
        /// </summary>
        IEnumerator CleanupBlood(SpriteRenderer blood)
        {
            if (blood == null) yield break;
            float time = 0;
            var color = blood.color;
            while (time < 1)
            {
                color.a = 1 - time;
                blood.color = color;
                time += Time.deltaTime;
                yield return null;
            }

            color.a = 0;
            blood.color = color;
            Destroy(blood.gameObject);
        }

        public void EVENT_SET_LAYER(int team) => EVENT_SET_LAYER((TEAM) team);

        /// <summary>
        /// Sets both the current layer and m_DefaultLayer, so later restores from climbing or
        /// EVENT_ENABLE_COLLISIONS return to the team layer. Unlisted teams change nothing.
        /// </summary>
        public void EVENT_SET_LAYER(TEAM team)
        {
            int LAYER;
            switch (team)
            {
                case TEAM.HUNTER:
                    gameObject.layer = m_DefaultLayer = LAYER = 9;
                    break;
                case TEAM.MONSTER:
                    gameObject.layer = m_DefaultLayer = LAYER = 8;
                    break;
                case TEAM.NEUTRAL:
                    gameObject.layer = m_DefaultLayer = LAYER = 12;
                    break;
            }
        }

        /// <summary>
        /// Acts only when the requested state differs and an alternate run source exists. A
        /// disguised character swaps its identity's loadout 0 run slot between AltRunAnimation and
        /// the stored run clip. Otherwise the current loadout uses AltRunAnimation only when
        /// m_StalkAnimation has an entry at that index, and the default clip in every other case.
        /// </summary>
        public void SwapStalk(bool on)
        {
            if (m_StalkEnabled != on && ((IsDisguised && m_Identity.Loadout[0].AltRunAnimation != null) ||
                                         (m_StalkAnimation != null && m_StalkAnimation.Length > 0)))
            {
                if (IsDisguised)
                {
                    m_Identity.Loadout[0].AnimatorOverride["Hunter_Sword_Run"] = on
                        ? m_Identity.Loadout[0].AltRunAnimation
                        : m_Identity.RunAnimation[0];
                }
                else
                {
                    if (on && m_StalkAnimation.Length > m_CurrentLoadoutIndex)
                        m_Loadouts[m_CurrentLoadoutIndex].AnimatorOverride["Hunter_Sword_Run"] =
                            m_Loadouts[m_CurrentLoadoutIndex].AltRunAnimation;
                    else
                        m_Loadouts[m_CurrentLoadoutIndex].AnimatorOverride["Hunter_Sword_Run"] =
                            m_DefaultRunAnimation[m_CurrentLoadoutIndex];
                }

                m_StalkEnabled = on;
            }
        }

        /// <summary>
        /// Check if normals need changing and pass the included data to apply them. Also change locally stored data.
        /// </summary>
        public void UpdateLightingData(AnimationEvent e) => UpdateLightingData(e.objectReferenceParameter as LightingData);

        /// <summary>
        /// Check if normals need changing and pass the included data to apply them. Also change locally stored data.
        /// </summary>
        public void UpdateLightingData(LightingData data)
        {
            // Skips the upload when the textures match what was last uploaded. A null asset resets
            // both maps to the fallbacks.
            if (data != null && (data.NormalMap != m_PrevNormalMap || data.EmissionMap != m_PrevEmissionMap)) UpdateLightingData(data.NormalMap, data.EmissionMap);
            else if (data == null) UpdateLightingData(null, null);
        }

        /// <summary>
        /// Change the normals specifically on the main sprite renderer
        /// </summary>
        public void UpdateLightingData(Texture2D normals, Texture2D emission) => UpdateLightingData(m_Renderer, normals, emission);

        /// <summary>
        /// Change the normals of any sprite renderer.
        /// </summary>
        /// <param name="renderer">Renderer to change data on</param>
        /// <param name="normals">Normal texture to overlay with or black texture for no normal map (default)</param>
        /// <param name="emission">Emission texture to overlay with or black texture for no emission map (default)</param>
        public void UpdateLightingData(SpriteRenderer renderer, Texture2D normals, Texture2D emission)
        {
            MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(propertyBlock);
            // Null textures are replaced by the fallbacks on the renderer, while the fields below
            // still record null.
            propertyBlock.SetTexture("_NormalTex", normals != null ? normals : m_BumpTex);
            propertyBlock.SetTexture("_EmissionTex", emission != null ? emission : m_BlackTex);
            renderer.SetPropertyBlock(propertyBlock);

            m_NormalMap = m_PrevNormalMap = normals;
            m_EmissionMap = m_PrevEmissionMap = emission;
        }

        /// <summary>
        /// Each overlapping trigger that belongs to a character adds its snare strength, scaled by
        /// how central this character is. width is the trigger's half-width. With half-width 1, an
        /// offset of 0.3 is inside the inner half-width and slows both directions fully. An offset
        /// of 1.0 leaves an excess of 0.5, a falloff of 0.5, and only slows movement away from the
        /// other character.
        /// </summary>
        private void OnTriggerStay2D(Collider2D otherCollider)
        {
            if (!otherCollider.isTrigger) return;

            var character = otherCollider.GetComponent<Character>();
            if (character == null) return;
            var bounds = otherCollider.bounds;
            float width = bounds.extents.x * 1;
            float proximity = character.m_Transform.localPosition.x - m_Transform.localPosition.x;
            float excess = Math.max(0, Math.abs(proximity) - width / 2);
            float falloff = 1 - excess / width;
            if (excess == 0)
            {
                m_SnareMovementModifier.x += character.m_SnareStrength * falloff;
                m_SnareMovementModifier.y += character.m_SnareStrength * falloff;
            }
            else if (proximity >= 0) m_SnareMovementModifier.x += character.m_SnareStrength * falloff;
            else m_SnareMovementModifier.y += character.m_SnareStrength * falloff;

            // Super poise caps the accumulated slowdown at half speed per side.
            if (SuperPoise) m_SnareMovementModifier = Math.min(new float2(0.5f, 0.5f), m_SnareMovementModifier);
        }


        public void EVENT_SPEND_AP(int amount)
        {
            // Stamina may go negative here. FixedUpdateMe clamps it into 0..max on its next
            // non-networked step.
            Stamina -= amount;
        }

        public void EVENT_FORCE_JOYSTICK_INPUT()
        {
            // Pushes three units toward the facing side. The DangerInput getter decays it and
            // movement clamps it to a full push.
            DangerInput = FlipX ? -3 : 3;
        }

        public void EVENT_SPEND_STAMINA()
        {
            // Despite the name, this spends guard meter: one STAMINA_ACTION_COST fraction of the
            // maximum, clamped at zero.
            m_GuardMeter = math.clamp(m_GuardMeter - m_MaxGuardMeter * STAMINA_ACTION_COST, 0, m_MaxGuardMeter);
        }

        public void EVENT_KNOCKDOWN()
        {
            KnockedDown = true;
            LedgeCaught = false;
        }

        public void EVENT_RECOVER()
        {
            KnockedDown = false;
            // Sends a zero-delta self-only morale event with range 1.
            CastMoraleEvent(0f, MoraleEventData.CONDITION.AFFECT_SELF | MoraleEventData.CONDITION.TRIGGER_TEST, 1f);
        }

        /// <summary>
        /// Clears all queued action triggers, the hit flag and any buffered ability cast, so stale
        /// presses do not fire after the animation.
        /// </summary>
        public void EVENT_CLEAR_INPUTS()
        {
            m_Animator.ResetTrigger("attack");
            m_Animator.ResetTrigger("heavyattack");
            m_Animator.ResetTrigger("dodge");
            m_Animator.ResetTrigger("jump");
            m_Animator.ResetTrigger("special");
            m_Animator.ResetTrigger("special1");
            m_Animator.ResetTrigger("special2");
            m_Animator.ResetTrigger("special3");
            m_Animator.ResetTrigger("special4");
            m_Animator.ResetTrigger("special5");
            m_Animator.ResetTrigger("special6");
            m_Animator.ResetTrigger("special7");
            m_Animator.ResetTrigger("special8");
            m_Animator.ResetTrigger("loadout");
            m_Animator.ResetTrigger("guardhit");
            AttackHit = false;
            if (m_BufferedAbility != null)
            {
                StopCoroutine(m_BufferedAbility);
                m_BufferedAbility = null;
            }
        }


        public void EVENT_CANCEL_WINDOW_START() => JumpCancelReady = true;
        public void EVENT_CANCEL_WINDOW_END() => JumpCancelReady = false;
        public void EVENT_ATK_CANCEL_START() => AttackCancelReady = true;
        public void EVENT_ATK_CANCEL_END() => AttackCancelReady = false;

        /// <summary>
        /// Acts only inside an open attack-cancel window and only after the attack has connected.
        /// It then jumps the current layer-0 state to the given normalized time and consumes both
        /// flags.
        /// </summary>
        public void EVENT_ATK_CANCEL_ENTRY(float time)
        {
            if (AttackCancelReady)
            {
                AttackCancelReady = false;
                if (AttackHit)
                {
                    m_Animator.Play(0, 0, time);
                    AttackHit = false;
                }
            }
        }

        public void EVENT_ENABLE_COLLISIONS()
        {
            gameObject.layer = m_DefaultLayer;
        }

        public void EVENT_DISABLE_COLLISIONS()
        {
            gameObject.layer = LayerMask.NameToLayer("NoCollide");
        }

        public void EVENT_DISABLE_PHYSICAL_COLLISIONS()
        {
        }

        public void EVENT_SHAKE_CAMERA(int value = 0)
        {
            try
            {
                // The shake is stopped before restarting, so a new shake replaces any running one.
                // A UnityException is logged as a warning rather than thrown.
                Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake.Instance.StopShaking();
                Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake.Instance.Shake(value);
            }
            catch (UnityException ex)
            {
                Debug.LogWarning(ex.Message);
            }
        }
        
        /// <summary>
        /// Player an FMOD sound event once the character is hit with a weapon that has an FMOD audio event assigned to it. 
        /// This method of calling sound is less instant and robust than using _PLAY_AUDIO directly from an animation curve, rather a standardised approach to inflicting sounds on an opponent.
        /// Use in roads much less travelled. It's primary use is to allow weapons to assign their own events to an attacker for visceral feedback for the user regarding the hit they've landed.
        /// </summary>
        public void _EVENT_SET_ONHIT_AUDIO(AnimationEvent eventParams) => OnHitAudioEvent = eventParams.objectReferenceParameter as FMODAudioEvent;
        /// <summary>
        /// The parameter must be an FMODAudioEvent asset, and anything else plays nothing.
        /// </summary>
        public void EVENT_PLAY_AUDIO(AnimationEvent eventParams) => EVENT_PLAY_AUDIO(eventParams.objectReferenceParameter as FMODAudioEvent);
        public void EVENT_PLAY_AUDIO(FMODAudioEvent audioData)
        {
            if (audioData != null)
                EVENT_PLAY_AUDIO(audioData.fmodParameters);
        }
        public void EVENT_PLAY_AUDIO(FMODAudioEvent.Data data)
        {
            // A static alert uses the configured range directly. A dynamic alert multiplies it by
            // the named value from m_AudioParameters and logs an error when the name is not
            // registered.
            if (data.alertType == FMODAudioEvent.Data.AlertSourceType.STATIC_RANGE)
            {
                CastAlertableAudio(data.staticAlertRange, data.isSuspicious);
            }
            else if (data.alertType == FMODAudioEvent.Data.AlertSourceType.DYNAMIC_RANGE)
            {
                float alertValue;
                if (m_AudioParameters.TryGetValue(data.dynamicAlertRange, out alertValue))
                    CastAlertableAudio(alertValue * data.staticAlertRange, data.isSuspicious);
                else
                    Debug.LogError("FMOD AUDIO EVENT ERROR: PARAMETER \"" + data.dynamicAlertRange + "\" DOES NOT EXIST IN CHARACTER \"" + Transform.name + "\"");
            }

            // Sound only plays when an event path is given, so an event can be used purely to
            // raise an alert.
            if(!string.IsNullOrWhiteSpace(data.eventName) ) 
                ExecFMODAudioEvent(RuntimeManager.PathToGUID(data.eventName), data.attached, data.dynamicParameters, data.staticParameters);
        }

        /// <summary>
        /// Creates a separate entity that carries the morale change, team, owner and position. A
        /// range of zero or less sends nothing, and an entity-less character only logs a warning.
        /// </summary>
        private void CastMoraleEvent(float delta, MoraleEventData.CONDITION conditions, float range = 20f)
        {
            if (range <= 0) return;
            if (GetEntity(out Entity entity, out EntityManager manager))
            {
                var eventEntity = manager.CreateEntity();
                TEAM team = GetEntitySharedData<TeamData>(manager, entity).Value;
                manager.AddComponentData(eventEntity, new MoraleEventData {Team = team, Delta = delta, Range = range, Owner = entity, Condition = conditions, Position = (Vector2) Transform.position});
            }
            else Debug.LogWarning(Transform.name + " has no entity and cannot create morale events");
        }

        void CastAlertableAudio(float range, bool suspicious)
        {
            if (range <= 0) return;
            if (GetEntity(out Entity entity, out EntityManager manager))
            {
                var eventEntity = manager.CreateEntity();
                // A disguised character's sounds report the disguise team rather than its real
                // team.
                TEAM team = manager.HasComponent<DisguiseData>(entity)
                    ? manager.GetComponentData<DisguiseData>(entity).Team
                    : GetEntitySharedData<TeamData>(manager, entity).Value;
                LocationData data = GetEntityData<LocationData>(manager, entity);
                manager.AddComponentData(eventEntity,
                    new SoundNotificationData
                    {
                        Target = new TargetData(entity),
                        LastKnownLocation = new LastKnownTargetLocationData
                        {
                            Direction = Math.normalizesafe((float2) m_RigidBody.velocity),
                            Position = (Vector2) Transform.position,
                            Location = data
                        },
                        Team = team,
                        Range = range,
                        Flags = suspicious
                            ? SoundNotificationData.FLAGS.SUSPICIOUS
                            : SoundNotificationData.FLAGS.NONE
                    });
            }
            else Debug.LogWarning(Transform.name + " has no entity and cannot create alertable sounds");
        }

        /// <summary>
        /// With the default gizmoOnly of true, no entity is created here.
        /// </summary>
        public void CastAlertableAudio(SoundNotificationData data, bool gizmoOnly = true)
        {
            if (!gizmoOnly && GetEntity(out Entity entity, out EntityManager manager))
            {
                var eventEntity = manager.CreateEntity();
                manager.AddComponentData(eventEntity, data);
            }                
        }
        
        public void SpawnOverhead(int state, bool faceCharacter = true)
        {
            // The effect is parented to Transform at a local offset of 1.25 up. It faces the
            // character only when faceCharacter is set.
            EffectSpawner.PlayHitEffect(state, new Vector3(0, 1.25f), SortingOrder + 1,
                faceCharacter && FlipX, true, null, Transform);
        }        
        
        /// <summary>
        /// Static parameters are applied as given, and dynamic ones are filled from
        /// m_AudioParameters. The instance either follows this body or is placed one unit below it,
        /// then is started and released so FMOD frees it when playback finishes.
        /// </summary>
        public virtual void ExecFMODAudioEvent(Guid guid, bool attach, string[] dynamicParams = null, ParamRef[] staticParams = null)
        {
            var eventInstance = RuntimeManager.CreateInstance(guid);
            
            //no checks for new param values here. Assume they're already defined.
            if (staticParams != null)
            {
                for (int i = 0; i < staticParams.Length; i++)
                    eventInstance.setParameterByName(staticParams[i].Name, staticParams[i].Value);
            }

            if (dynamicParams != null)
            {
                for (int i = 0; i < dynamicParams.Length; i++)
                {
                    float alertValue;
                    if (m_AudioParameters.TryGetValue(dynamicParams[i], out alertValue))
                        eventInstance.setParameterByName(dynamicParams[i], alertValue);
                    else
                        Debug.LogError("FMOD AUDIO EVENT ERROR: PARAMETER \"" + dynamicParams[i] + "\" DOES NOT EXIST IN CHARACTER \"" + Transform.name + "\"");
                }
            }

            if (attach) RuntimeManager.AttachInstanceToGameObject(eventInstance, Transform, m_RigidBody);
            else eventInstance.set3DAttributes(RuntimeUtils.To3DAttributes(Transform.position + Vector3.down));

            eventInstance.start();
            eventInstance.release();
        }

        private IEnumerator Paralyze()
        {
            // Waits until just before the stagger clip ends, freezes the animator and movement,
            // then restores playback after 3 seconds. Movement stays at 0 until an animation event
            // re-enables it.
            float time = m_Loadouts[m_CurrentLoadoutIndex].AnimatorOverride["Footman_Combat_Stagger2"].length - 0.05f;
            yield return new WaitForSeconds(time);
            PlaybackSpeed = 0;
            m_AnimationMovementModifier = 0f;
            yield return m_YieldParalyzeDuration;
            PlaybackSpeed = 1;
        }

        private static readonly WaitForSeconds m_YieldParalyzeDuration = new WaitForSeconds(3);

        /// <summary>
        /// Given incoming damage, returns how much gets past the guard. Any result above zero turns
        /// the block into a hit.
        /// </summary>
        public delegate float GuardDelegate(float damage, Vector2 force = default(Vector2));
        public GuardDelegate GuardDamageAbsorption { get; set; } = null;

        /// <summary>
        /// On the TRIGGER hitbox, an enemy reacts to a DANGER zone by dodging, guarding or backing
        /// away, and any other hitbox is a real hit. On the GUARD hitbox, damage either passes
        /// through and re-enters the hit path via goto, or is blocked. Guard-break leaks use poise
        /// damage of at least Poise + 3, which forces the knockback tier (Poise 1 gives at least 4,
        /// a result of -3). Ordinary leaks use at least Poise, forcing a stagger or worse.
        /// </summary>
        public virtual void HitboxContact(HitboxFeeder.ContactData data)
        {
            switch (data.MyHitbox.Type)
            {
                case HitboxManager.HitboxType.TRIGGER:
                    if (data.TheirHitbox.Type == HitboxManager.HitboxType.DANGER && this is Enemy)
                    {
                        if (data.TheirHitbox.Flags.HasFlag(HitboxManager.AttackFlag.GUARD_BREAK))
                        {
                            if(CanDodge) InputListener(INPUTFLAG.DODGE);
                            else if (CanBlock && GuardDamageAbsorption != null) InputListener(INPUTFLAG.GUARD);
                            else DangerInput = (data.TheirHitbox.Owner.Transform.position.x < Transform.position.x ? 3 : -3);
                        } 
                        else if (CanBlock) InputListener(INPUTFLAG.GUARD);
                        else if (CanDodge) InputListener(INPUTFLAG.DODGE);
                    }
                    else
                    {
                        float damage = data.Damage;
                        if (data.TheirHitbox.Flags.HasFlag(HitboxManager.AttackFlag.CRITICAL_FROM_BEHIND) &&
                            !KnockedDown && ((data.TheirHitbox.Owner.Transform.position.x < Transform.position.x &&
                              !FlipX) || (data.TheirHitbox.Owner.Transform.position.x > Transform.position.x && FlipX)))
                        {
                            // A critical from behind doubles damage when the target has
                            // AlertStateData. Otherwise the hit equals current health, which is
                            // lethal.
                            damage = m_Entity.EntityManager.HasComponent<AlertStateData>(m_Entity.Entity) ? (damage * 2) : m_Health;
                        }

                        OnHitReceived(damage, data.PoiseDamage, data.Force, data.TheirHitbox.Owner);
                        // The attacker is credited and its hit sound is played here, on the
                        // victim's side.
                        data.TheirHitbox.Owner.OnAttackHit(data.Data.apgain);
                        EVENT_PLAY_AUDIO(data.TheirHitbox.Owner.OnHitAudioEvent);

                        if (data.TheirHitbox.Flags.HasFlag(HitboxManager.AttackFlag.PARALYZE))
                        {
                            m_Animator.SetTrigger("stagger2");
                            StartCoroutine(HitstopNow());
                            StartCoroutine(Paralyze());
                        }
                        else if (data.TheirHitbox.Flags.HasFlag(HitboxManager.AttackFlag.PAUSE_PHYSICS))
                        {
                            // 19/120 s, about 0.158 s, matches the hitstop wait length.
                            data.TheirHitbox.Owner.PausePhysics(19f / 120f);
                        }

                        if (m_Health - damage <= 0)
                            EffectSpawner.PlayHitEffect(6, data.Point, SortingOrder + 1, !FlipX);
                        else EffectSpawner.PlayHitEffect(m_ID == CharacterID.KNIGHT ? 1 : data.fxID,
                            data.Point, SortingOrder + 1, !data.TheirHitbox.Owner.FlipX);
                    }

                    break;

                case HitboxManager.HitboxType.GUARD:
                    if (data.TheirHitbox.Type == HitboxManager.HitboxType.DANGER)
                    {
                        if (m_CanBlock && this is Enemy) InputListener(INPUTFLAG.GUARD);
                    }
                    else
                    {
                        float guardedDamage;
                        if (data.TheirHitbox.Flags.HasFlag(HitboxManager.AttackFlag.GUARD_BREAK))
                        {
                            if (GuardDamageAbsorption != null)
                            {
                                if ((guardedDamage = GuardDamageAbsorption(data.Damage)) > 0)
                                {
                                    data.Damage = guardedDamage / 2;
                                    // The goto re-enters the TRIGGER case with the modified data.
                                    // Their hitbox is not DANGER here, so it takes the real-hit
                                    // path.
                                    data.PoiseDamage = Mathf.Max(Poise + 3, data.PoiseDamage);
                                    data.Force *= 1.5f;
                                    goto case HitboxManager.HitboxType.TRIGGER;
                                }

                                EVENT_PLAY_AUDIO(OnHitAudioEvent);
                                EffectSpawner.PlayHitEffect(5, data.Point, SortingOrder + 1, FlipX);
                                OnGuardReceived(data.TheirHitbox.Owner.m_Transform.position, data.Force);
                                data.TheirHitbox.Owner.OnAttackGuarded();
                            }
                            else
                            {
                                data.Damage /= 2;
                                data.PoiseDamage *= 0.75f;
                                data.Force *= 0.75f;
                                goto case HitboxManager.HitboxType.TRIGGER;
                            }
                        }
                        else
                        {
                            EVENT_PLAY_AUDIO(OnHitAudioEvent);
                            EffectSpawner.PlayHitEffect(5, data.Point, SortingOrder + 1, FlipX);
                            if (GuardDamageAbsorption != null &&
                                (guardedDamage = GuardDamageAbsorption(data.Damage)) > 0)
                            {
                                data.Damage = guardedDamage;
                                data.PoiseDamage = Mathf.Max(Poise, data.PoiseDamage);
                                goto case HitboxManager.HitboxType.TRIGGER;
                            }
                            OnGuardReceived(data.TheirHitbox.Owner.m_Transform.position, data.Force * 0.75f);
                            data.TheirHitbox.Owner.OnAttackGuarded();
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Offline, onhit runs directly. The owner sends RPC 8 to all peers including itself, and
        /// non-owners send nothing. A missing attacker is sent as id 0.
        /// </summary>
        public virtual void OnHitReceived(float dmg, float str, Vector2 force, Character from = null)
        {
            if (networkObject == null)
            {
                onhit(new RpcArgs(new object[] {dmg, str, force, from == null ? 0u : from.NetworkId}, default(RPCInfo)));
            }
            else if (networkObject.IsOwner)
            {
                SendRPC(8, Receivers.All, dmg, str, force,
                    from == null ? 0u : from.NetworkId);
            }
        }

        public virtual void OnGuardReceived(Vector3 attackerPosition, Vector2 force)
        {
            // The direction points from the attacker to this character, so onguard pushes the
            // blocker away.
            Vector2 direction = Vector3.Normalize(m_Transform.position - attackerPosition);
            if (networkObject == null)
            {
                onguard(new RpcArgs(new object[] {direction, force}, default(RPCInfo)));
            }
            else if (networkObject.IsOwner)
            {
                SendRPC(9, Receivers.All, direction, force);
            }
        }

        public virtual void OnAttackHit(float apgain)
        {
            if (m_CutsceneTriggers != null) m_CutsceneTriggers.OnHit?.Invoke();
            if (networkObject == null)
            {
                onattack(new RpcArgs(new object[] {apgain}, default(RPCInfo)));
            }
            else if (networkObject.IsOwner)
            {
                SendRPC(10, Receivers.All, apgain);
            }
        }

        /// <summary>
        /// Waits for the animation's hitstop event. The freeze is skipped if a newer attack
        /// animation has started since the event was recorded, and otherwise the animator pauses
        /// for 0.158 s.
        /// </summary>
        private IEnumerator Hitstop(float speed = 1f)
        {
            yield return m_HitstopTrigger;
            if (m_HitboxManager.CurrentAnimationUID > m_HitstopPlayback) yield break;
            m_Animator.SetFloat("playbackspeed", 0);
            yield return m_HitStopDuration;
            m_Animator.SetFloat("playbackspeed", speed);
        }

        /// <summary>
        /// Freezes immediately for the hitstop length, without waiting on an animation event.
        /// </summary>
        private IEnumerator HitstopNow()
        {
            m_Animator.SetFloat("playbackspeed", 0);
            yield return m_HitStopDuration;
            m_Animator.SetFloat("playbackspeed", 1f);
        }
        
        /// <summary>
        /// Jitters the sprite sideways with an intensity that falls quadratically, starting at up
        /// to 9/32 of a unit. Position changes every third frame, but time adds only one frame's
        /// delta per loop, so at a steady frame rate the shake lasts about three times 0.158 s.
        /// </summary>
        private IEnumerator HitShake()
        {
            float time = 0;
            do
            {
                float intensity = 1 - Mathf.InverseLerp(0, 0.15833f, time);
                intensity *= intensity;
                SpriteTransform.localPosition = new Vector3(UnityEngine.Random.Range(-intensity * 9, intensity * 9) * 0.03125f, 0);
                time += Time.deltaTime;
                yield return null;
                yield return null;
                yield return null;
            } while (time <= 0.15833f);

            SpriteTransform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Freezes the animator for the hitstop length, then queues the launch on the physics queue
        /// so it applies during a fixed step.
        /// </summary>
        private IEnumerator HitstopNowForce(Vector2 force)
        {
            m_Animator.SetFloat("playbackspeed", 0);
            m_Grounded = false;
            yield return m_HitStopDuration;
            m_Animator.SetFloat("playbackspeed", 1f);
            PhysicsActionStack.Enqueue(() =>
            {
                m_RigidBody.velocity = Vector2.zero;
                m_RigidBody.AddForce(force);
                m_Grounded = false;
            });
        }

        /// <summary>
        /// Same once-per-animation guard as onattack, but it only starts the hitstop.
        /// </summary>
        private void PlayHitStop()
        {
            MainThreadManager.Run(() =>
            {
                //Ensures one activation per attack animation is recorded
                if (m_HitboxManager.CurrentAnimationUID != m_CurrentAnimationUID)
                {
                    StartCoroutine(Hitstop());
                    m_CurrentAnimationUID = m_HitboxManager.CurrentAnimationUID;
                }
            });
        }

        /// <summary>
        /// Guard stop freezes for about 0.237 s, longer than the 0.158 s hitstop.
        /// </summary>
        private IEnumerator Guardstop()
        {
            yield return m_HitstopTrigger;
            if (m_HitboxManager.CurrentAnimationUID > m_HitstopPlayback) yield break;
            m_Animator.SetFloat("playbackspeed", 0);
            yield return m_GuardStopDuration;
            m_Animator.SetFloat("playbackspeed", 1);
        }

        /// <summary>
        /// Marks the current attack animation as having reached its hitstop frame, which releases
        /// any waiting Hitstop or Guardstop.
        /// </summary>
        public void EVENT_HITSTOP_TRIGGER() => m_HitstopPlayback = m_HitboxManager.CurrentAnimationUID;

        public virtual void OnAttackGuarded()
        {
            StartCoroutine(Guardstop());
        }

        public virtual void LadderEnter(float x)
        {
            // Stores the ladder's x so that starting a climb can snap onto it.
            m_IsNearLadder = true;
            m_LadderPosition = x;
        }

        public virtual void LadderExit()
        {
            m_IsNearLadder = false;
            IsClimbing = false;
        }

        public void PlayFootstep()
        {
            AudioManager.PlayAudio(
                AudioManager.instance.m_SFX_Footsteps[
                    UnityEngine.Random.Range(0, AudioManager.instance.m_SFX_Footsteps.Length)], m_Transform.position);
        }

        public void AttackStart()
        {
        }

        public void AttackEnd()
        {
        }

        public void EnableMovement()
        {
            m_AnimationMovementModifier = 1;
        }

        public void BlockMovement()
        {
            m_AnimationMovementModifier = 0;
        }

        public void EnableDirection()
        {
            m_AnimationAllowDirectionChange = true;
        }

        public void EVENT_ENABLE_DIRECTION() => EnableDirection();

        public void BlockDirection()
        {
            m_AnimationAllowDirectionChange = false;
        }

        public void EVENT_DISABLE_DIRECTION() => BlockDirection();

        public void EnableBoth()
        {
            m_AnimationMovementModifier = 1;
            m_AnimationAllowDirectionChange = true;
        }

        public void DisableBoth()
        {
            m_AnimationMovementModifier = 0;
            m_AnimationAllowDirectionChange = false;
        }

        public void EVENT_DISABLE_MOVE() => EVENT_SET_SPEED(0);

        public void EVENT_SET_SPEED(float speed) => m_AnimationMovementModifier = speed;

        public void SetSpeed(float speed)
        {
            m_AnimationMovementModifier = speed;
        }

        public void EVENT_LEDGE_CLIMB()
        {
            LedgeCaught = false;
            // A negative value keeps IsGrounded reporting ground right after climbing. Its next
            // run clamps the value back into 0..1.
            m_TimeAirborne = -0.5f;
        }

        /// <summary>
        /// The jump is deferred to the physics queue, so a physics pause also delays it. Airborne
        /// time 1 makes grounding false at once, and the 0.25 s timer holds normal gravity while
        /// the jump rises.
        /// </summary>
        public virtual void EVENT_JUMP()
        {
            PhysicsActionStack.Enqueue(() =>
            {
                m_RigidBody.AddForce(new Vector2(0, m_JumpForce));
                m_RigidBody.gravityScale = m_NormalGravity;
                m_TimeAirborne = 1;
                lastGroundedFrame = 10;
                m_JumpTimer = 0.25f;
            });
        }

        public void EVENT_SUPER_POISE(int toggle)
        {
            // Only a value of 1 turns super poise on; any other value turns it off.
            SuperPoise = toggle == 1;
        }

        #region PROJECTILE EVENTS

        public void EVENT_PROJECTILE_1(AnimationEvent e)
        {
            Vector2 origin, direction;
            // A disguised character fires the identity's projectile for the same loadout index.
            // The effect layer follows the entity's team rather than the default layer.
            Projectile projectile = (IsDisguised && m_Identity != null
                ? m_Identity.Loadout[m_CurrentLoadoutIndex].Projectiles[0]
                : m_Loadouts[m_CurrentLoadoutIndex].Projectiles[0]);
            int EFFECT_LAYER = IsDisguised ? GetLayerFromTeam(GetEntitySharedData<TeamData>().Value) : m_DefaultLayer;
            // The hitbox manager turns the event's int and float into an origin and a direction.
            // Both are mirrored on x when the rendered sprite is flipped, Mirror included.
            m_HitboxManager.DecodeOriginAndDirection(e.intParameter, e.floatParameter, out origin, out direction);
            Projectile firedProjectile = Instantiate(projectile,
                base.transform.position + (Vector3) (m_Renderer.flipX ? xFlip * origin : origin),
                Quaternion.identity);
            firedProjectile.Fire(this, m_Renderer.flipX ? xFlip * direction : direction, EFFECT_LAYER);
        }

        public void EVENT_PROJECTILE_2(AnimationEvent e)
        {
            Vector2 origin, direction;
            Projectile projectile = (IsDisguised && m_Identity != null
                ? m_Identity.Loadout[m_CurrentLoadoutIndex].Projectiles[1]
                : m_Loadouts[m_CurrentLoadoutIndex].Projectiles[1]);
            int EFFECT_LAYER = IsDisguised ? GetLayerFromTeam(GetEntitySharedData<TeamData>().Value) : m_DefaultLayer;
            m_HitboxManager.DecodeOriginAndDirection(e.intParameter, e.floatParameter, out origin, out direction);
            Projectile firedProjectile = Instantiate(projectile,
                base.transform.position + (Vector3) (m_Renderer.flipX ? xFlip * origin : origin),
                Quaternion.identity);
            firedProjectile.Fire(this, m_Renderer.flipX ? xFlip * direction : direction, EFFECT_LAYER);
        }

        public void EVENT_PROJECTILE_3()
        {
        }

        public void EVENT_PROJECTILE_4()
        {
        }

        public void EVENT_PROJECTILE_FORCE(AnimationEvent e)
        {
            // The decoded origin and direction are not used. Only an upward jump force is queued.
            Vector2 origin, direction;
            m_HitboxManager.DecodeOriginAndDirection(e.intParameter, e.floatParameter, out origin, out direction);

            PhysicsActionStack.Enqueue(() =>
            {
                m_RigidBody.AddForce(new Vector2(0, m_JumpForce));
                m_TimeAirborne = 1;
                lastGroundedFrame = 10;
            });
        }


        private Transform m_LightTransform = null;

        public void EVENT_PROJECTILE_LANTERN(AnimationEvent e)
        {
            // Looked up once by name under the root and cached. A missing light leaves the event
            // doing nothing.
            if (m_LightTransform == null) m_LightTransform = base.transform.root.Find("LightRenderer");

            Vector2 origin, direction;
            m_HitboxManager.DecodeOriginAndDirection(e.intParameter, e.floatParameter, out origin, out direction);
            if (m_LightTransform != null)
            {
                m_LightTransform.localPosition = m_Renderer.flipX ? xFlip * origin : origin;
                // When the sprite is flipped, the origin is mirrored on x and the direction on y
                // before being applied to the light.
                m_LightTransform.right = m_Renderer.flipX ? yFlip * direction : direction;
            }
        }

        #endregion // EVENTS
    }
}
