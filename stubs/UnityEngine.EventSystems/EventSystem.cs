// Stand-in for UnityEngine.EventSystems.EventSystem (engine UI): tracks the selected object and sends select/deselect; host clicks.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>The UI event dispatcher. current is the first enabled one still enabled.</summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        static Selectable s_Hovered;
        [NonSerialized] GameObject m_Selected;
        [NonSerialized] bool m_Selecting;

        public static EventSystem current { get { return s_Systems.Count > 0 ? s_Systems[0] : null; } }

        /// <summary>The selected object (read-back for the host and tests).</summary>
        public GameObject currentSelectedGameObject { get { return m_Selected; } }

        protected override void OnEnable() { s_Systems.Remove(this); s_Systems.Add(this); }
        protected override void OnDisable() { s_Systems.Remove(this); }

        /// <summary>Deselects the previous object (OnDeselect), then selects this one (OnSelect); no-op if already selected.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_Selecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
            if (selected == m_Selected) return;
            m_Selecting = true;
            try
            {
                BaseEventData data = new BaseEventData(this);
                GameObject previous = m_Selected;
                if (previous != null) foreach (Selectable s in previous.GetComponents<Selectable>()) if (s.isActiveAndEnabled) s.OnDeselect(data);
                m_Selected = selected;
                if (selected != null) foreach (Selectable s in selected.GetComponents<Selectable>()) if (s.isActiveAndEnabled) s.OnSelect(data);
            }
            finally { m_Selecting = false; }
        }

        /// <summary>
        /// Host entry: a mouse click on <paramref name="target"/> (or the Button above it): pointer exit from the previously
        /// hovered button, pointer enter, selection in the current EventSystem, then onClick. False if no active, interactable Button.
        /// </summary>
        public static bool Click(GameObject target)
        {
            Button button = target != null ? target.transform.GetComponentInParent<Button>() : null;
            if (button == null || !button.isActiveAndEnabled || !button.interactable) return false;
            PointerEventData data = new PointerEventData(current);
            if (s_Hovered != button)
            {
                if (s_Hovered != null && s_Hovered.isActiveAndEnabled) s_Hovered.OnPointerExit(data);
                s_Hovered = button;
                button.OnPointerEnter(data);
            }
            if (current != null) current.SetSelectedGameObject(button.gameObject);
            if (button.isActiveAndEnabled && button.interactable) button.onClick.Invoke();
            return true;
        }
    }
}
