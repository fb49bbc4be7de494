/*
 * Drives a player-controlled Character. Each physics step turns the bound input into joystick and
 * flag state, and the player keeps a spawned Lifebar HUD updated with keys, interactables, loadout
 * and abilities, steers a ProCamera2D offset and gathers analytics stats. Awake must run before
 * OnEnable, since it fetches the InputHistory and creates the Lifebar that enabling uses. Enabling
 * claims a player number from a static bitmask, binds inputs with that suffix and rebinds
 * abilities; disabling frees the number and hides the HUD. Stats are submitted once, on level
 * completion or after the death bleed-out.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine.Events;

namespace ElroMex
{
    public class PlayerController : Character
    {
        public int m_XpToTransform;
        public float m_HealOnTransform;
        public GameObject m_DisguiseBreak;

        /// <summary>
        /// Basic attack, heavy attack, jump and dodge entries created in Awake, always shown in HUD
        /// slots 0 to 3.
        /// </summary>
        private AbilityData[] m_StockAbilities = new AbilityData[4];
        private Lifebar m_Lifebar;
        private InputHistory m_Input;
        [SerializeField] private AbilityData[] m_PrisonerAbilities;
        [SerializeField] private AbilityData[] m_MonsterAbilities;
        /// <summary>
        /// Cached condition reused by MorphWhenReady: grounded, not on a ledge, and layer 0 in Idle
        /// or Run.
        /// </summary>
        private WaitUntil m_YieldUntilMorphReady;
        private bool m_InputsEnabled;
        
        /// <summary>
        /// Shared by every player instance: bit n is set while an enabled player holds number n.
        /// Each player takes the lowest free number on enable, for its input suffix and HUD offset,
        /// and frees it on disable.
        /// </summary>
        private static int m_ActivePlayers;
        private int m_PlayerNumber;
        private IInteractable m_Interactable;

        private float m_LineOfSightTime;
        private float m_HorizontalCameraVelocity;
        private Vector2 m_CameraOffset;
        /// <summary>
        /// Doubles horizontal input while stalking, so a 0.5 tilt becomes 1.0, clamped to [-1, 1].
        /// </summary>
        private readonly float m_StalkMovementModifier = 2f;

        private Dictionary<string, object> m_PlayerStats = new Dictionary<string, object>();
        /// <summary>
        /// Shared by LevelComplete and Bleed so only the first of them sends an analytics event.
        /// </summary>
        private bool m_StatsSubmitted { get; set; } = false;

        #region Overrides
        public override bool m_UseUpdate { get { return true; } }
        /// <summary>
        /// Acts only on a real change; losing the disguise restores the loadout name on the HUD and
        /// spawns the break effect under the player with the current palette.
        /// </summary>
        public override bool IsDisguised { get { return base.IsDisguised; } protected set { if (value != IsDisguised) { base.IsDisguised = value; if (!value) { m_Lifebar.ChangedLoadout(m_Loadouts[m_CurrentLoadoutIndex].name); Instantiate(m_DisguiseBreak, transform, false)?.GetComponent<AssignPalette>()?.SetPalette(m_ActivePalette); } } } }
        public override int Keys { get { return m_Lifebar.NumKeys; } set { m_Lifebar.NumKeys = value; } }
        /// <summary>
        /// Always false once the player is already a monster.
        /// </summary>
        public override bool CanTransform { get { return m_ID != CharacterID.MONSTER && CurrentXP >= m_XpToTransform; } }
        public override IInteractable CurrentInteractable { get { return m_Interactable; } set { m_Lifebar.AssignInteractable(m_Interactable = value); } }

        protected override void Awake()
        {
            base.Awake();
            m_Input = GetComponentInParent<InputHistory>();
            m_Lifebar = Instantiate(Resources.Load<Lifebar>("UI/Lifebar"));
            m_Lifebar.Seed(this);
            // The HUD starts visible only if this component is enabled when created.
            m_Lifebar.gameObject.SetActive(enabled);
            m_YieldUntilMorphReady = new WaitUntil(() => { AnimatorStateInfo current = m_Animator.GetCurrentAnimatorStateInfo(0); return m_Grounded && !LedgeCaught && (current.IsName("Idle") || current.IsName("Run")); });
            m_StockAbilities[0] = ScriptableObject.CreateInstance<AbilityData>();
            m_StockAbilities[1] = ScriptableObject.CreateInstance<AbilityData>();
            m_StockAbilities[2] = ScriptableObject.CreateInstance<AbilityData>();
            m_StockAbilities[3] = ScriptableObject.CreateInstance<AbilityData>();
            m_StockAbilities[0].DisplayName = "Basic Attack";
            m_StockAbilities[1].DisplayName = "Heavy Attack";
            m_StockAbilities[2].DisplayName = "Jump";
            m_StockAbilities[3].DisplayName = "Dodge";
            AnalyticsEvent.LevelStart(SceneManager.GetActiveScene().name);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            MusicManager.PlayerDead = 0f;
            MusicManager.MusicPower = 10f;
            Invoke("MusicInvoke", 20f);
            // Music power is written directly at each step (10 now, 20 after 20 s, 30 here, 40 as
            // monster), so whichever fires last sets it. With m_XpToTransform 30 this fires at 10
            // XP (0.333), not 9 (0.3).
            StartCoroutine(IncreaseMusicInCombat(new WaitUntil(() => (float)CurrentXP / m_XpToTransform >= 0.33f)));
            StartCoroutine(IncreaseMusicMonster(new WaitUntil(() => m_ID == CharacterID.MONSTER)));
            // The first player binds to "_1" and the second to "_2"; a player enabled again takes
            // the number it left free.
            for (m_PlayerNumber = 1; (m_ActivePlayers & (1 << m_PlayerNumber)) != 0; m_PlayerNumber++) { }
            // Bit 0 is never used; with players 1 and 3 active (mask 10) a new player takes 2.
            m_ActivePlayers |= 1 << m_PlayerNumber;
            m_Input.Assign("_" + m_PlayerNumber);
            EnableInputs();
            m_Lifebar.gameObject.SetActive(true);
            if (m_PlayerNumber > 1)
                m_Lifebar.Offset((m_PlayerNumber - 1) * 8f);
            BindAbilities();
        }

        void MusicInvoke() => MusicManager.MusicPower = 20f;

        IEnumerator IncreaseMusicInCombat(WaitUntil wait)
        {
            yield return wait;
            MusicManager.MusicPower = 30f;
        }

        IEnumerator IncreaseMusicMonster(WaitUntil wait)
        {
            yield return wait;
            MusicManager.MusicPower = 40f;
        }

        public void BindAbilities()
        {
            // Loadout index 0 uses the prisoner set, any other index the monster set.
            m_EquippedAbilities = m_CurrentLoadoutIndex == 0 ? m_PrisonerAbilities : m_MonsterAbilities;
            m_Lifebar.SetAbility(0, m_StockAbilities[0]);
            m_Lifebar.SetAbility(1, m_StockAbilities[1]);
            m_Lifebar.SetAbility(2, m_StockAbilities[2]);
            m_Lifebar.SetAbility(3, m_StockAbilities[3]);
            // Equipped abilities fill HUD slots 4 to 11 and the override clips
            // Placeholder_Special_01 to _08; entries past the eighth are ignored. With 5
            // abilities, slots 4 to 8 and clips _01 to _05 are set and slots 9 to 11 cleared.
            for (int i = 0; i < m_EquippedAbilities.Length && i < 4; i++)
            {
                m_Lifebar.SetAbility(i + 4, m_EquippedAbilities[i]);
                m_Loadouts[m_CurrentLoadoutIndex].AnimatorOverride["Placeholder_Special_" + (i + 1).ToString("00")] = m_EquippedAbilities[i].Animation;
            }
            for (int i = 4; i < m_EquippedAbilities.Length && i < 8; i++)
            {
                m_Lifebar.SetAbility(i + 4, m_EquippedAbilities[i]);
                m_Loadouts[m_CurrentLoadoutIndex].AnimatorOverride["Placeholder_Special_" + (i + 1).ToString("00")] = m_EquippedAbilities[i].Animation;
            }
            for (int i = m_EquippedAbilities.Length; i < 8; i++)
                m_Lifebar.SetAbility(i + 4, null);
            OnLoadoutChange(m_Loadouts[m_CurrentLoadoutIndex].name);
        }

        public void OnLoadoutChange(string name) => m_Lifebar.ChangedLoadout(name);

        protected override void OnDisable()
        {
            // The number is freed before the base disable runs, so a later enable can take it again.
            m_ActivePlayers &= ~(1 << m_PlayerNumber);
            base.OnDisable();
            DisableInputs();
            // Unity's overloaded null check also catches a Lifebar that has already been
            // destroyed.
            if (m_Lifebar != null && m_Lifebar.gameObject != null)
                m_Lifebar.gameObject.SetActive(false);
        }

        protected override void Start() { base.Start(); }

        public override void UpdateMe()
        {
            // The IsOpen check lets the button still act while inputs are disabled.
            if (Input.GetButtonDown(m_Input.InputLabel[INPUTFLAG.OPTIONS]) && (m_InputsEnabled || PauseMenu.IsOpen))
                PauseMenu.Toggle(() => DisableInputs(), () => EnableInputs());
            if (Input.GetKeyUp(KeyCode.H))
                m_Lifebar.gameObject.SetActive(!m_Lifebar.gameObject.activeSelf);
            base.UpdateMe();
            // InLineOfSight sets 0.5 s; the HUD shows state 1 until this countdown reaches zero.
            m_LineOfSightTime = math.clamp(m_LineOfSightTime - Time.deltaTime, 0f, 1f);
            m_Lifebar.LosState = (m_LineOfSightTime == 0f ? 0 : 1);
        }

        public void InLineOfSight() { m_LineOfSightTime = 0.5f; }

        public override void FixedUpdateMe()
        {
            if (m_InputsEnabled)
            {
                float LSTICK_X = Input.GetAxis(m_Input.InputLabel[INPUTFLAG.LSTICK_X]);
                // Compares against last step's value, after deadzone and stalk scaling. A sign
                // reversal is zeroed for one step: previous 0.8 and stick -0.6 give 0, then the
                // next step gives -0.6.
                m_JoystickInput.x = (((LSTICK_X < 0f) == (m_JoystickInput.x < 0f)) ? LSTICK_X : (m_JoystickInput.x == 0f ? LSTICK_X : 0f));
                m_JoystickInput.y = Input.GetAxis(m_Input.InputLabel[INPUTFLAG.LSTICK_Y]);

                float horizontalTilt = math.abs(m_JoystickInput.x);
                // The deadzone is applied after horizontalTilt is taken, so the stalk test still
                // sees the raw tilt.
                if (horizontalTilt < 0.15f) m_JoystickInput.x = 0f;

                // Stalk is on for tilts up to 0.75, including none, or while SPECIAL is held.
                SwapStalk(horizontalTilt <= 0.75f || checkflag(m_Input.CurrentState, INPUTFLAG.SPECIAL));
                if (m_StalkEnabled)
                    m_JoystickInput.x = math.clamp(m_JoystickInput.x * m_StalkMovementModifier, -1f, 1f);

                InputState = m_Input.CurrentState;

                // Shift buttons page the HUD's ability view: LSHIFT from slot 4, RSHIFT from slot
                // 8, and LSHIFT wins when both are held.
                if (checkflag(InputState, INPUTFLAG.LSHIFT)) m_Lifebar.AbilityOffset = 4;
                else if (checkflag(InputState, INPUTFLAG.RSHIFT)) m_Lifebar.AbilityOffset = 8;
                else m_Lifebar.AbilityOffset = 0;
            }
            else
            {
                // Movement and flags are cleared every step while inputs are off, so the character
                // receives no input.
                m_JoystickInput = Vector2.zero;
                InputState = 0;
                m_Lifebar.AbilityOffset = 0;
            }

            UpdateCameraOffset();
            // The camera offset is set before the base physics step, and facing is updated after
            // it.
            base.FixedUpdateMe(); UpdateDirection();
        }
        #endregion

        #region Overridables
        public virtual void EnableInputs() { m_InputsEnabled = true; m_Input.Subscribe(InputListener, InputChanged); }
        public virtual void DisableInputs() { m_InputsEnabled = false; m_Input.Unsubscribe(InputListener, InputChanged); }
        /// <summary>
        /// Has no effect unless the HUD is at least 0.99 opaque.
        /// </summary>
        public void HideUI() { if (m_Lifebar.Alpha >= 0.99f) m_Lifebar.Crossfade(1f, 0f, 1f); }

        protected virtual void UpdateCameraOffset()
        {
            if (ProCamera2D.Exists)
            {
                ProCamera2D proCamera2D = ProCamera2D.Instance;
                float lookAheadTarget = m_RigidBody.velocity.x / 2f;
                float lookX = Input.GetAxis(m_Input.InputLabel[INPUTFLAG.RSTICK_X]);
                float lookY = -Input.GetAxis(m_Input.InputLabel[INPUTFLAG.RSTICK_Y]);

                // Horizontal look is signed-squared and applied at once (full tilt 10, half 2.5);
                // vertical look eases toward 6 times the stick.
                m_CameraOffset = new Vector2(lookX * math.abs(lookX) * 10f, Mathf.Lerp(m_CameraOffset.y, lookY * 6f, Time.fixedDeltaTime * 4f));
                // Look-ahead trails half the horizontal velocity (8 gives 4), easing four times
                // faster when target and current differ in sign.
                m_HorizontalCameraVelocity = Mathf.Lerp(m_HorizontalCameraVelocity, lookAheadTarget, (lookAheadTarget < 0f == m_HorizontalCameraVelocity < 0f) ? Time.fixedDeltaTime : Time.fixedDeltaTime * 4f);

                proCamera2D.OffsetX = m_CameraOffset.x + m_HorizontalCameraVelocity;
                proCamera2D.OffsetY = m_CameraOffset.y;
            }
        }
        #endregion

        #region Events

        public override void EVENT_JUMP()
        {
            PhysicsActionStack.Enqueue(() =>
            {
                // Sideways push is JumpForce times stick x over 3 for a monster or 4 otherwise,
                // scaled by one minus the snare's x (moving left) or y (otherwise). JumpForce 10,
                // full right tilt, snare y 0.5 gives 1.25.
                m_RigidBody.AddForce(new Vector2(m_JumpForce * (m_JoystickInput.x / (m_ID == CharacterID.MONSTER ? 3f : 4f)) * (m_JoystickInput.x < 0f ? 1f - m_SnareMovementModifier.x : 1f - m_SnareMovementModifier.y), m_JumpForce));
                m_TimeAirborne = 1f;
                lastGroundedFrame = 10;
                // A jump costs half of STAMINA_ACTION_COST as a fraction of the maximum guard
                // meter, clamped to [0, max].
                m_GuardMeter = math.clamp(m_GuardMeter - m_MaxGuardMeter * STAMINA_ACTION_COST / 2f, 0f, m_MaxGuardMeter);
                m_JumpTimer = Time.fixedDeltaTime * 3f;
            });
        }

        public override void OnAttackHit(float apgain) { base.OnAttackHit(apgain); EVENT_SHAKE_CAMERA(); }
        public override void OnAttackGuarded() { base.OnAttackGuarded(); EVENT_SHAKE_CAMERA(); }
        public override void OnGuardReceived(Vector3 attackerPosition, Vector2 force) { base.OnGuardReceived(attackerPosition, force); EVENT_SHAKE_CAMERA(); }
        /// <summary>
        /// No shake while SuperPoise is set.
        /// </summary>
        public override void OnHitReceived(float dmg, float str, Vector2 force, Character from = null) { base.OnHitReceived(dmg, str, force, from); if (!SuperPoise) EVENT_SHAKE_CAMERA(); }

        public void LevelComplete() {
            m_PlayerStats["seconds_played"] = m_Lifebar.TimeElapsed;
            if (!m_StatsSubmitted) {
                AnalyticsEvent.LevelComplete(SceneManager.GetActiveScene().name, m_PlayerStats);
                m_StatsSubmitted = true;
            }
            // Music resets on every call, even when stats were already sent.
            MusicManager.MusicPower = 10f;
        }

        public void WaveComplete(int wavesCompleted) => m_PlayerStats["waves_completed"] = wavesCompleted;

        public void BlackOut()
        {
            m_Lifebar.BlackOut();
        }

        protected override System.Collections.IEnumerator Bleed(bool waitForGround = true)
        {
            // Waits for the base bleed-out to finish before marking death and reporting failure.
            yield return base.Bleed(waitForGround);
            MusicManager.PlayerDead = 1f;
            float time = m_Lifebar.TimeElapsed;
            m_Lifebar.Die();
            m_PlayerStats["seconds_played"] = time;
            if (!m_StatsSubmitted)
            {
                AnalyticsEvent.LevelFail(SceneManager.GetActiveScene().name, m_PlayerStats);
                m_StatsSubmitted = true;
            }
        }

        protected override AbilityData CastAbility(int id)
        {
            AbilityData data = base.CastAbility(id);
            // The else belongs to the TryGetValue check: a first cast records 1, later casts add
            // 1, and a null result records nothing.
            if (data != null)
                if (m_PlayerStats.TryGetValue(data.DisplayName, out object stat))
                {
                    m_PlayerStats[data.DisplayName] = (((int)stat) + 1);
                }
            else m_PlayerStats.Add(data.DisplayName, 1);
            return data;
        }

        /// <summary>
        /// The HUD animation starts now, and the ID follows one second later.
        /// </summary>
        void EVENT_TRANSFORM_HUD() { m_Lifebar.Transform(); Invoke("UpdateID", 1f); }
        /// <summary>
        /// The ID is taken from the loadout index. Becoming a monster heals by m_HealOnTransform of
        /// MaxHealth, capped: with 100 max and 0.25, 60 becomes 85 and 90 becomes 100.
        /// </summary>
        void UpdateID() { m_ID = (CharacterID)m_CurrentLoadoutIndex; if (m_ID == CharacterID.MONSTER) m_Health = Mathf.Min(MaxHealth, m_Health + (MaxHealth * m_HealOnTransform)); }

        public void UnsummonMinions()
        {
            if (Minions != null)
                for (int i = 0; i < Minions.Count; i++)
                {
                    // Each minion is flagged at once, but its loadout trigger waits until it is
                    // grounded in Idle, Run or Shuffle.
                    Minions[i].QueueForDestroy = true;
                    StartCoroutine(UnsummonWhenReady(Minions[i]));
                }
        }

        private System.Collections.IEnumerator UnsummonWhenReady(Character minion)
        {
            yield return new WaitUntil(() => { AnimatorStateInfo current = minion.Animator.GetCurrentAnimatorStateInfo(0); return minion.m_Grounded && !minion.LedgeCaught && (current.IsName("Idle") || current.IsName("Run") || current.IsName("Shuffle")); });
            minion.Animator.SetTrigger("loadout");
        }

        public void MorphToHuman() { if (m_ID == CharacterID.MONSTER) StartCoroutine(MorphWhenReady()); }

        private System.Collections.IEnumerator MorphWhenReady()
        {
            yield return m_YieldUntilMorphReady;
            // Checked again because the ID may have changed during the wait.
            if (m_ID == CharacterID.MONSTER)
            {
                m_Animator.SetTrigger("loadout");
            }
        }
        #endregion
    }
}
