/*
 * Drives one player's HUD. Seed binds a PlayerController, records its maxima and fetches its ECS
 * entity. Each LateUpdate then reads health, stamina, guard meter, XP, visibility and suspicion,
 * and pushes only the values that changed to bars, portrait and labels. Start hooks tracked wave
 * managers so the timer label becomes a wave or "Escape" label. Die and BlackOut run fades that
 * end by loading scene 0, unless the HUD was offset, in which case Die just destroys it. Seed
 * should precede the first LateUpdate, because the clamps use the maxima it sets.
 */
using UnityEngine;
using PlayfulSystems.ProgressBar;
using UnityEngine.UI;
using System.Collections;
using Unity.Mathematics;

using Unity.Entities;
using Unity.Collections;

using UnityEngine.Events;
using System.Collections.Generic;

namespace ElroMex
{

    #region CLASS - Lifebar

    public class Lifebar : MonoBehaviour
    {

        #region VARIABLES

        /// <summary>
        /// When this is null at LateUpdate, the whole HUD object destroys itself.
        /// </summary>
        public PlayerController controller;

        public ProgressBarPro LifeMeter;
        public ProgressBarPro StaminaMeter;
        public ProgressBarPro GuardMeter;
        public Transform GuardTransform;
        public CanvasGroup GuardAlpha;
        public ViewColor GuardColor;

        public Image HUD;

        public Image Death;
        public Image BlackFade;

        // Progress
        public Image XpBar;
        public Image XpBar_Pulse;


        // Sprite Progress
        public Image Prisoner;
        public Image Prisoner_Progress;
        public Image Monster;
        public Image Monster_Pulse;


        // Key Progress
        public Image KeyProgress;


        // Portraits
        public Image Portrait;

        public Image SuspicionProgress;

        public Image LOS_Indicator;
        public Sprite[] LOS_SpriteStates;
        private int m_LosState;

        // Time
        public float TimeElapsed { get => m_TimeElapsed; }
        public Text TimeLabel;


        public GameObject InteractablePrompt;
        public Text InteractableLabel;

        private AbilityPetal m_Petal;

        /// <summary>
        /// The value indexes LOS_SpriteStates, and the sprite is swapped only when the state
        /// actually changes.
        /// </summary>
        public int LosState
        {
            get => m_LosState;

            set
            {
                if (m_LosState == value) return;
                m_LosState = value;

                LOS_Indicator.sprite = LOS_SpriteStates[value];
            }
        }

        /// <summary>
        /// Forwards to the petal, which clamps the value and refreshes its labels.
        /// </summary>
        public int AbilityOffset
        {
            get => m_Petal.AbilityOffset;

            set
            {
                m_Petal.AbilityOffset = value;
            }
        }

        /// <summary>
        /// A value of -1 means no wave has completed yet, and while it stays negative the label
        /// shows the elapsed time.
        /// </summary>
        private int m_CurrentWave = -1;
        /// <summary>
        /// Kept so OnDestroy can remove the same delegates from the wave managers.
        /// </summary>
        private UnityAction<int> m_OnWaveComplete;
        private UnityAction m_OnAllWavesComplete;

        public Sprite SpriteHUD
        {
            get
            {
                return HUD.sprite;
            }

            set
            {
                this.HUD.sprite = value;
            }
        }

        /// <summary>
        /// Set in Awake to the first CanvasGroup in the children. Crossfade and Alpha act on it.
        /// </summary>
        private CanvasGroup Group
        {
            get;
            set;
        }

        public Sprite[] KeyCountSprites;

        public float Alpha
        {
            get
            {
                return Group.alpha;
            }
        }


        private Animator m_Animator;

        /// <summary>
        /// Seconds between Die and the death images appearing.
        /// </summary>
        public float DelayBeforeDeathScreen = 0.5f;

        private float m_MaxHP, m_LastHP;
        private float m_MaxStamina, m_LastStamina;
        private float m_MaxMeter, m_LastMeter;
        /// <summary>
        /// XP currently shown by the bar, derived back from its fill amount. LateUpdate moves it
        /// toward controller.CurrentXP.
        /// </summary>
        private int m_LastXP;
        private float m_TimeElapsed;

        /// <summary>
        /// Set by Offset. When it is true, Die destroys the HUD instead of playing the death
        /// screen.
        /// </summary>
        private bool m_WasOffset = false;


        #region PORTRAITS
        /// <summary>
        /// Name is matched as a substring of a loadout name. Visibility holds one sprite per
        /// VISIBILITY value, indexed by the enum cast to int.
        /// </summary>
        [System.Serializable]
        public struct PortraitData
        {
            public string Name;
            public Sprite[] Visibility;
        }

        public PortraitData[] Portraits;
        /// <summary>
        /// Starts as Portraits[0], so Portraits needs at least one entry.
        /// </summary>
        private PortraitData m_CurrentPortrait;
        #endregion PORTRAITS

        #region TRANSFORMATION

        private EntityManager m_EntityManager;
        /// <summary>
        /// Filled by Seed and used each frame to read VisibilityData and DisguiseData.
        /// </summary>
        private Entity m_Entity;

        private VISIBILITY m_LastVisibility;

        #endregion TRANSFORMATION

        /// <summary>
        /// Taken from the child named "red_splash" and faded by SplashScreen.
        /// </summary>
        private Image m_DamageSplash;
        private Color m_GuardOriginalColor;
        /// <summary>
        /// Guard bar colour used while the meter is at or below the action-cost threshold.
        /// </summary>
        public Color m_GuardFadedColor;

        #region ANIMATION VARIABLES


        // Transform animation
        protected bool m_TransformReady;
        /// <summary>
        /// Mirrors to the animator bool "ready" only when the value changes.
        /// </summary>
        protected bool TransformReady
        {
            get => m_TransformReady;
            set
            {
                if (value == m_TransformReady) return;
                m_TransformReady = value;
                
                m_Animator.SetBool("ready", value);
            }
        }

        // Soulstone
        private float m_SpriteProgressAlpha;
        /// <summary>
        /// Copies the alpha onto Prisoner_Progress. LateUpdate feeds it Prisoner's alpha, so the
        /// fill fades together with its sprite.
        /// </summary>
        protected float SpriteProgressAlpha
        {
            get => m_SpriteProgressAlpha;
            set
            {
                if (value == m_SpriteProgressAlpha) return;
                Color colour = Prisoner_Progress.color;
                colour.a = m_SpriteProgressAlpha = value;
                Prisoner_Progress.color = colour;
            }
        }


        // Rune pulse sprite
        private float m_RunePulseAlpha;
        /// <summary>
        /// Copies the alpha to XpBar_Pulse and matches its scale to Monster_Pulse, but only on
        /// frames where the alpha changed.
        /// </summary>
        protected float RunePulseAlpha
        {
            get => m_RunePulseAlpha;
            set
            {
                if (value == m_RunePulseAlpha) return;
                Color colour = XpBar_Pulse.color;
                colour.a = m_RunePulseAlpha = value;
                XpBar_Pulse.color = colour;
                XpBar_Pulse.transform.localScale = Monster_Pulse.transform.localScale;
            }
        }

        // Keys
        private int m_NumKeys;
        public int NumKeys
        {
            get => m_NumKeys;
            set
            {
                if (m_NumKeys == value) return;
                // Clamped to a valid sprite index. For example, with four sprites a value of 7
                // shows sprite 3.
                m_NumKeys = math.clamp(value, 0, KeyCountSprites.Length - 1);

                KeyProgress.sprite = KeyCountSprites[m_NumKeys];
                KeyProgress.preserveAspect = true;
            }
        }

        #endregion ANIMATION VARIABLES

        #endregion VARIABLES


        #region GENERAL METHODS

        void Awake()
        {
            // Find returns null when no "red_splash" child exists, and the GetComponent call then
            // throws, so that child is required.
            m_DamageSplash = transform.Find("red_splash").GetComponent<Image>();            
            
            Group = GetComponentInChildren<CanvasGroup>();
            m_Animator = GetComponentInChildren<Animator>();
            m_Petal = GetComponentInChildren<AbilityPetal>();

            m_DamageSplash.color = new Color(1f, 1f, 1f, 0f);
            // The guard colour at Awake becomes the normal colour that LateUpdate restores.
            m_GuardOriginalColor = GuardColor.GetColor();
            m_CurrentPortrait = Portraits[0];
        }

        public void Start()
        {// let's track all wave managers that are tracked in the HUD
            // Only managers already in WaveManager.Instances when Start runs are hooked, until
            // OnDestroy unhooks them. A completed wave index of 2 shows "Wave 3".
            List<WaveManager> managers = WaveManager.Instances;

            for (int i = 0; i < managers.Count; ++i)
            {
                if (managers[i].TrackOnHUD)
                {
                    managers[i].OnWaveComplete.AddListener
                    (
                        m_OnWaveComplete = (int wave) =>
                        {
                            m_CurrentWave = wave;
                            TimeLabel.text = "Wave " + (m_CurrentWave + 1);
                        }
                    );
                    managers[i].OnAllWavesComplete.AddListener
                    (
                        m_OnAllWavesComplete = () =>
                        {
                            TimeLabel.text = "Escape";
                        }
                    );
                }
            }
        }

        void OnDestroy()
        {
            // Nothing was hooked when no tracked manager was found at Start. The listeners of every
            // manager are equal delegates, so the last ones made remove them all.
            if (m_OnWaveComplete == null) return;
            foreach (WaveManager manager in WaveManager.Instances)
            {
                manager.OnWaveComplete.RemoveListener(m_OnWaveComplete);
                manager.OnAllWavesComplete.RemoveListener(m_OnAllWavesComplete);
            }
        }

        public void AssignInteractable(IInteractable interactable)
        {
            // Null hides the prompt. Otherwise the prompt shows the interactable's label.
            if (interactable == null) InteractablePrompt.SetActive(false);
            else
            {
                InteractableLabel.text = interactable.Label;
                InteractablePrompt.SetActive(true);
            }
        }

        public void Crossfade(float from, float to, float duration) => StartCoroutine(CrossfadeRoutine(from, to, duration));
        /// <summary>
        /// Moves linearly by elapsed time. For example, from 1 to 0 over 1 s gives 0.75 at 0.25 s.
        /// The final assignment lands exactly on the target.
        /// </summary>
        private IEnumerator CrossfadeRoutine(float from, float to, float duration)
        {
            float time = 0f;
            while (time < duration)
            {
                Group.alpha = Mathf.Lerp(from, to, time / duration);
                time += Time.deltaTime;
                yield return null;
            }
            Group.alpha = to;
        }

        #endregion GENERAL METHODS

        public void Seed(PlayerController player)
        {
            this.controller = player;

            // Health at the moment of seeding is taken as the maximum HP.
            m_MaxHP = controller.Health;
            m_MaxStamina = this.controller.m_MaxStamina;
            m_MaxMeter = this.controller.m_MaxGuardMeter;
            m_LastHP = m_MaxHP;

            SpriteHUD = player.m_LifebarSprite;

            controller.GetEntity(out m_Entity, out m_EntityManager);
        }

        /// <summary>
        /// Shifts the life, stamina and XP bars down by the offset in local units, then marks the
        /// HUD as offset for Die.
        /// </summary>
        public void Offset(float offset)
        {
            RectTransform transform;

            transform = LifeMeter.transform as RectTransform;
            transform.localPosition += new Vector3(0f, -offset);

            transform = StaminaMeter.transform as RectTransform;
            transform.localPosition += new Vector3(0f, -offset);

            transform = XpBar.transform as RectTransform;
            transform.localPosition += new Vector3(0f, -offset);

            m_WasOffset = true;
        }

        public void SetAbility(int button, AbilityData ability) => m_Petal.SetAbility(button, ability);

        public void ChangedLoadout(string name)
        {
            // The first portrait whose Name appears in the loadout name wins. Its sprite follows
            // the last seen visibility, and no match leaves the portrait unchanged.
            for (int i = 0; i < Portraits.Length; ++i) if (name.Contains(Portraits[i].Name))
            {
                Portrait.sprite = Portraits[i].Visibility[(int)m_LastVisibility];
                m_CurrentPortrait = Portraits[i];
                return;
            }
        }

        public void Transform()
        {
            m_Animator.SetTrigger("transform");
        }
        /// <summary>
        /// Fades the whole HUD from 1 to 0 over one second alongside either branch.
        /// </summary>
        public void Die()
        {
            Crossfade(1f, 0f, 1f);


            if (!m_WasOffset) StartCoroutine(DeathAnimation());
            else Destroy(gameObject);
        }

        /// <summary>
        /// Waits the delay, shows the death and black images, waits 3 s, ramps the black fade in
        /// over about 3 s, then loads build index 0.
        /// </summary>
        public IEnumerator DeathAnimation()
        {
            yield return new WaitForSeconds(DelayBeforeDeathScreen);
            Death.gameObject.SetActive(true);
            BlackFade.gameObject.SetActive(true);

            yield return new WaitForSeconds(3.0f);

            float alpha = 0f;
            while (alpha < 1.0f)
            {
                BlackFade.color = new Color(0f, 0f, 0f, alpha);

                // Dividing by 3 makes alpha reach 1 after about three seconds of frames.
                alpha += Time.deltaTime / 3.0f;
                yield return null;
            }

            BlackFade.color = new Color(0f, 0f, 0f, alpha);

            yield return null;

            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }

        public void BlackOut()
        {
            StartCoroutine(BlackOutAnimation());
        }

        /// <summary>
        /// Goes black immediately and reloads scene 0 after four seconds, with no fade.
        /// </summary>
        public IEnumerator BlackOutAnimation()
        {
            BlackFade.gameObject.SetActive(true);
            BlackFade.color = Color.black;
            yield return new WaitForSeconds(4);
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }

        #region UPDATE METHODS
        /// <summary>
        /// Runs after every Update, so it sees the controller's values for the current frame.
        /// </summary>
        void LateUpdate()
        {
            if (controller == null)
            {
                Destroy(gameObject);
                return;
            }

            // Clamp the player's meters, rather than rely on damage calculations to be accurate
            float health = Mathf.Clamp(controller.Health, 0f, m_MaxHP);
            float stamina = Mathf.Clamp(controller.Stamina, 0f, m_MaxStamina);
            float meter = Mathf.Clamp(controller.GuardMeter, 0f, m_MaxMeter);
            float xp = XpBar.fillAmount * controller.m_XpToTransform;

            VISIBILITY visibility = controller.GetEntityData<VisibilityData>(m_EntityManager, m_Entity).Value;
            float suspicion = 0f;
            // Suspicion stays 0 unless disguised. A disguise with no DisguiseData on the entity
            // counts as full suspicion, 1.
            if (controller.IsDisguised)
            {
                DisguiseData disguise;
                if (controller.TryGetEntityData(m_EntityManager, m_Entity, out disguise))
                    suspicion = disguise.Suspicion;
                else suspicion = 1f;
            }

            // Fill the LifeMeter
            if (health != m_LastHP)
            {
                // The splash plays only when health drops, not when it rises. A new splash
                // replaces one still fading, which would otherwise clear it early.
                if (health < m_LastHP)
                {
                    if (m_Splash != null) StopCoroutine(m_Splash);
                    m_Splash = StartCoroutine(SplashScreen());
                }

                // The bar is updated only when the health value differs from the last frame.
                LifeMeter.SetValue(health, m_MaxHP);
                m_LastHP = health;
            }


            // Fill the StaminaMeter
            if (stamina != m_LastStamina)
            {
                StaminaMeter.SetValue(stamina, m_MaxStamina);
                m_LastStamina = stamina;
            }


            // Fill the GuardMeter
            if (meter < m_MaxMeter)
            {
                // Below the maximum, the bar updates and its colour is chosen. For example, if the
                // max is 100 and the action cost is 0.25, the faded colour shows at 25 or less.
                GuardMeter.SetValue(meter, m_MaxMeter);
                m_LastMeter = meter;

                if (meter <= controller.m_MaxGuardMeter * controller.STAMINA_ACTION_COST)
                    GuardColor.SetBarColor(m_GuardFadedColor);

                else
                    GuardColor.SetBarColor(m_GuardOriginalColor);
            }

            else if (meter == m_MaxMeter)
            {
                // At the maximum the bar is set full and the colour is left as it was.
                GuardMeter.SetValue(m_MaxMeter, m_MaxMeter);
            }


            // Gain XP
            if (m_LastXP < controller.CurrentXP)
            {
                // Upper
                float target = math.clamp((float)controller.CurrentXP / controller.m_XpToTransform, 0f, 1f);
                // Fill rises by deltaTime per frame, a full bar per second, capped at the target.
                // For example, with 100 to transform, CurrentXP 50 gives target 0.5. A fill of 0.2
                // plus 0.016 is 0.216, so m_LastXP becomes floor(21.6) = 21.
                float value = math.clamp(XpBar.fillAmount + Time.deltaTime, 0f, target);
                XpBar.fillAmount = value;
                Prisoner_Progress.fillAmount = value;
                // Flooring keeps m_LastXP below CurrentXP until the fill reaches the target, which
                // ends the growth.
                m_LastXP = Mathf.FloorToInt(value * controller.m_XpToTransform);

            }

            // Lose XP
            else if (m_LastXP > controller.CurrentXP)
            {
                // Upper
                float target = math.clamp((float)controller.CurrentXP / controller.m_XpToTransform, 0f, 1f);
                // Losses drain twice as fast. The fill is clamped down to the target, and ceiling
                // keeps m_LastXP above CurrentXP until it gets there.
                float value = math.clamp(XpBar.fillAmount - Time.deltaTime * 2f, target, 1f);
                XpBar.fillAmount = value;
                Prisoner_Progress.fillAmount = value;
                m_LastXP = Mathf.CeilToInt(value * controller.m_XpToTransform);
            }


            // Visibility
            if (m_LastVisibility != visibility)
            {
                m_LastVisibility = visibility;
                // The portrait sprite changes only when visibility changes, using the current
                // portrait's sprite for that state.
                Portrait.sprite = m_CurrentPortrait.Visibility[(int)visibility];
            }

            if (health > 0f)
            {
                // The elapsed time shows as mm:ss until a wave completes. For example, 125.7 s
                // shows "02:05".
                if (m_CurrentWave < 0) TimeLabel.text = string.Format
                                                        ("{0:00}:{1:00}", 
                                                            Mathf.FloorToInt(m_TimeElapsed) / 60, 
                                                            Mathf.FloorToInt(m_TimeElapsed) % 60);
                // The timer only advances while health is above zero.
                m_TimeElapsed += Time.deltaTime;
            }

            SuspicionProgress.fillAmount = math.clamp(suspicion, 0f, 1f);

            // These setters pass values through only when they change, so most frames touch
            // neither the animator nor the colours.
            TransformReady = controller.CanTransform;
            SpriteProgressAlpha = Prisoner.color.a;
            RunePulseAlpha = Monster_Pulse.color.a;
        }
        #endregion UPDATE METHODS

        #region ANIMATION METHODS
        /// <summary>
        /// Shared with SplashScreen and carried across its frames.
        /// </summary>
        float alpha = 0f;
        Coroutine m_Splash;
        /// <summary>
        /// Starts at full alpha and lerps toward 0 from its own current value as time grows, so it
        /// fades faster than linearly. It is forced to 0 after one second.
        /// </summary>
        IEnumerator SplashScreen()
        {
            float time = 0f;
            alpha = 1f;
            m_DamageSplash.color = new Color(1f, 1f, 1f, alpha);

            yield return null;

            while (time < 1f)
            {
                alpha = Mathf.Lerp(alpha, 0f, time += Time.deltaTime);
                m_DamageSplash.color = new Color(1f, 1f, 1f, alpha);
                yield return null;
            }

            alpha = 0f;
            m_DamageSplash.color = new Color(1f, 1f, 1f, alpha);
            yield break;
        }
        #endregion ANIMATION METHODS
    }

    #endregion CLASS - Lifebar
}
