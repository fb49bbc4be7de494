// Stand-in for UnityEngine.UI.Selectable (engine UI): interactable flag, tint and sprite-swap settings and target graphic; select/pointer hooks to override.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Base of the UI controls. Select() asks the current EventSystem to select this object; the EventSystem sends OnSelect and
    /// OnDeselect. No automatic tinting: the colours are only held.
    /// </summary>
    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint }

        Transition m_Transition = Transition.ColorTint;
        ColorBlock m_Colors = ColorBlock.Default;
        SpriteState m_SpriteState;
        Graphic m_TargetGraphic;
        bool m_Interactable = true;

        public Transition transition { get { return m_Transition; } set { m_Transition = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
        public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        protected override void Awake()
        {
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }

        public void Select()
        {
            EventSystem es = EventSystem.current;
            if (es != null) es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }
}
