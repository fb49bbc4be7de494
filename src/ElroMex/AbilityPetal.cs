/*
 * Shows four ability labels drawn from twelve stored slots, and tints each visible label every
 * frame by whether its ability can be cast. SetAbility stores a slot and writes its label at once
 * if that slot is in view. AbilityOffset picks which run of four slots is shown, with slot i
 * mapped to label i % 4. UpdateMe is called through UpdateManager between OnEnable and OnDisable.
 * It reads the parent Lifebar's controller and colours each visible label. Awake must run before
 * any setter, because it allocates the slot array and finds the Lifebar.
 */
using Unity.Entities;
using Unity.Collections;

using UnityEngine;
using UnityEngine.UI;


namespace ElroMex
{

    [RequireComponent(typeof(Animator))]
    public class AbilityPetal : MonoBehaviour, UpdaterInterface
    {
        #region VARIABLES
        public static readonly int X = 0, Y = 1, A = 2, B = 3;

        [SerializeField]
        private Text[] m_Labels;

        /// <summary>
        /// Invalid and invisible share the same RGB and differ only in alpha, so an empty slot's
        /// label is hidden without clearing its text.
        /// </summary>
        private static readonly Color InvalidColor = new Color(1f, 0.27f, 0.27f, 1f);
        private static readonly Color InvisibleColor = new Color(1f, 0.27f, 0.27f, 0f);
        private static readonly Color ValidColor = Color.white;

        private AbilityData[] Abilities { get; set; }
        private Animator Animator { get; set; }
        private Lifebar Lifebar { get; set; }

        private int m_AbilityOffset;
        public int AbilityOffset
        {
            get => m_AbilityOffset;

            set
            {
                if (value == m_AbilityOffset) return;
                // The offset stays within 0..8, so the window of four never passes slot 11. For
                // example, a request of 10 becomes 8, which shows slots 8 to 11 on labels 0 to 3.
                m_AbilityOffset = Mathf.Clamp(value, 0, Abilities.Length - 4);

                for (int i = m_AbilityOffset; i < m_AbilityOffset + 4; ++i) SetLabel(i, Abilities[i]);
            }
        }

        public bool Active
        {
            get
            {
                return Animator.GetBool("active");
            }

            set
            {
                Animator.SetBool("active", value);
            }
        }

        #endregion VARIABLES

        #region UNITY METHODS
        private void Awake()
        {
            // Twelve slots give three windows of four, and AbilityOffset chooses which window is
            // shown.
            Abilities = new AbilityData[12];

            Animator = GetComponent<Animator>();
            Lifebar = GetComponentInParent<Lifebar>();
        }

        private void Start() => Active = true;
        #endregion UNITY METHODS

        #region SETTERS
        public void SetAbility(int button, AbilityData ability)
        {
            // An ability that is null, or has no display name, shows an empty label.
            string name = (ability == null) ? "" : string.IsNullOrEmpty(ability.DisplayName) ? "" : ability.DisplayName;
            // Any slot 0..11 can be stored, but only a slot in view at the current AbilityOffset
            // updates its label immediately. The others appear when AbilityOffset brings them into view.
            Abilities[button] = ability;

            // Slot 9 at offset 8 writes label 1 (9 % 4).
            if (button >= m_AbilityOffset && button < m_AbilityOffset + 4) m_Labels[button % 4].text = name;
        }

        private void SetLabel(int button, AbilityData ability)
        {
            string name = (ability == null) ? "" : string.IsNullOrEmpty(ability.DisplayName) ? "" : ability.DisplayName;
            m_Labels[button % 4].text = name;
        }
        #endregion SETTERS

        #region MANAGER METHODS
        private void OnEnable() => UpdateManager.AddItem(this);
        private void OnDisable() => UpdateManager.RemoveItem(this);

        public bool m_UseUpdate => true;
        public bool m_UseFixedUpdate => false;
        public bool m_UseLateUpdate => false;

        public void UpdateMe()
        {
            float stamina = Lifebar.controller.Stamina;

            for (int i = AbilityOffset; i < AbilityOffset + 4; ++i)
            {
                int current = i % 4;

                // Empty slots get the transparent colour. Each colour below is assigned only when
                // it differs from the label's current colour.
                if (Abilities[i] == null)
                {
                    if (m_Labels[current].color != InvisibleColor)
                        m_Labels[current].color = InvisibleColor;
                    continue;
                }

                // CanCast decides between white and red for the visible slot.
                if (Abilities[i].CanCast(Lifebar.controller))
                {
                    if (m_Labels[current].color != ValidColor)
                        m_Labels[current].color = ValidColor;
                }

                else
                {
                    if (m_Labels[current].color != InvalidColor)
                        m_Labels[current].color = InvalidColor;
                }

            }
        }


        public void FixedUpdateMe() { }
        public void LateUpdateMe() { }
        #endregion MANAGER METHODS
    }
}
