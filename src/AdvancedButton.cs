/*
 * Extends Unity's Button with serialized UnityEvents raised on Awake, OnEnable, select and
 * deselect. Pointer enter and exit raise the same select and deselect events, but only when
 * m_UserPointerEvents is set. Three public helpers each start a coroutine that waits for the end
 * of the frame and then reselects the button, fades its graphic to the normal color, or shows the
 * disabled sprite.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AdvancedButton : Button
{
    /// <summary>
    /// One static wait object is shared by every coroutine of every button, since it holds no
    /// per-call state.
    /// </summary>
    private static YieldInstruction m_Wait = new WaitForEndOfFrame();

    [SerializeField] private UnityEngine.Events.UnityEvent m_OnSelectEvent;
    [SerializeField] private UnityEngine.Events.UnityEvent m_OnDeselectEvent;
    [SerializeField] private UnityEngine.Events.UnityEvent m_OnAwake;
    [SerializeField] private UnityEngine.Events.UnityEvent m_OnEnable;

    public bool m_UserPointerEvents = false;

    protected override void Awake()
    {
        base.Awake();
        m_OnAwake?.Invoke();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        m_OnEnable?.Invoke();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        // Off by default, so hovering changes only the base visual state and does not fire the
        // select events.
        if (m_UserPointerEvents)
            m_OnSelectEvent?.Invoke();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        if (m_UserPointerEvents)
            m_OnDeselectEvent?.Invoke();
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        m_OnSelectEvent?.Invoke();
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        m_OnDeselectEvent?.Invoke();
        // The fade ignores time scale and leaves alpha alone, so the graphic returns to the normal
        // tint even while the game is paused.
        if (transition == Selectable.Transition.ColorTint)
            targetGraphic.CrossFadeColor(colors.normalColor, colors.fadeDuration, true, false);
    }

    public void ResetSelection() => StartCoroutine(SwitchSelection());

    private IEnumerator SwitchSelection()
    {
        // Waiting for the end of the frame lets any other selection change made earlier in the
        // same frame happen first, so this button is selected last.
        yield return m_Wait;
        EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public void SetSpriteToDisabled() 
    {
        StartCoroutine(SwitchSprite());
    }

    public void SetColorToNormal()
    {
        StartCoroutine(SwitchColor());
    }

    private IEnumerator SwitchColor()
    {
        yield return m_Wait;
        targetGraphic.CrossFadeColor(colors.normalColor, colors.fadeDuration, true, false);
    }

    private IEnumerator SwitchSprite()
    {
        yield return m_Wait;
        // The override shows the button's disabled sprite over the Image's regular sprite.
        image.overrideSprite = spriteState.disabledSprite;
    }


}
