/*
 * Polls Unity's legacy Input axes and buttons each frame and encodes them as INPUTFLAG bit sets.
 * Assign must run first: it fills InputLabel with axis and button names carrying a suffix, and
 * Update does nothing until that map holds entries. Each Update computes the held state of sticks,
 * d-pad and buttons, the flags newly pressed and the flags released. Presses are recorded with
 * unscaled time. Presses and releases go to m_InputEvents, and the full held state goes to
 * m_OnChange when it differs from the previous frame's. The right stick and d-pad reuse the
 * left-stick direction bits, shifted left by 12 and 23.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Events;

public class InputHistory : MonoBehaviour
{
    /// <summary>
    /// m_InputEvents gets the pressed set and, in a separate call, the released set; m_OnChange
    /// gets the combined held state.
    /// </summary>
    [SerializeField] InputEvent m_InputEvents, m_OnChange;

    //INPUT STATE
    float2 m_LastAnalogLeft, m_LastAnalogRight, m_LastDPad;
    INPUTFLAG m_AnalogLeft, m_AnalogRight, m_DPad, m_Buttons;

    //PROPERTY
    public string Suffix { get; private set; }
    public Dictionary<INPUTFLAG, string> InputLabel { get; private set; } =
        new Dictionary<INPUTFLAG, string>(31);
    /// <summary>
    /// Until Update assigns the four fields at its end, this is the previous frame's combined held
    /// state.
    /// </summary>
    public INPUTFLAG CurrentState =>
        (m_AnalogLeft | m_AnalogRight | m_Buttons | m_DPad);

    [Serializable] public class InputEvent : UnityEvent<INPUTFLAG> {}
    [Serializable] public struct Input
    {
        public INPUTFLAG input; public float time;

        public Input(INPUTFLAG i, float t)
        { input = i; time = t; }
    }

    struct Combo { public INPUTFLAG[] inputs; }

    //INPUT RECORDED
    List<Input> m_RecordedInputs = new List<Input>(32);

    //STATIC
    const float m_Epsilon = 0.25f;

    /// <summary>
    /// An axis counts once its magnitude reaches 0.25; negative y maps to LSTICK_U. For example,
    /// (0.5, -0.3) gives LSTICK_R | LSTICK_U, and (0.1, 0.2) gives 0.
    /// </summary>
    public static INPUTFLAG GetAnalog(float2 current)
    {
        INPUTFLAG result = 0;
        float2 current_abs = math.abs(current);
        if (current_abs.y >= m_Epsilon)
            result |= (current.y < 0f ? INPUTFLAG.LSTICK_U : INPUTFLAG.LSTICK_D);
        if (current_abs.x >= m_Epsilon)
            result |= (current.x > 0f ? INPUTFLAG.LSTICK_R : INPUTFLAG.LSTICK_L);
        return result;
    }

    /// <summary>
    /// Reports a direction only in the frame it becomes active, or when the other axis starts or
    /// stops moving. For example, last (0, 0.1) and current (0, 0.6) give LSTICK_D, and the same
    /// input on the next frame gives 0. A magnitude of exactly 0.25 counts as both active and idle.
    /// </summary>
    public static INPUTFLAG GetAnalogDelta(float2 current, ref float2 last)
    {
        INPUTFLAG result = 0;

        bool currentYActive = Mathf.Abs(current.y) >= m_Epsilon;
        bool currentXActive = Mathf.Abs(current.x) >= m_Epsilon;
        bool lastYIdle = Mathf.Abs(last.y) <= m_Epsilon;
        bool lastXIdle = Mathf.Abs(last.x) <= m_Epsilon;

        if (Mathf.Abs(current.y) >= m_Epsilon)
            if (Mathf.Abs(last.y) <= m_Epsilon ||
                    ((lastXIdle && currentXActive) || (IsZero(current.x) && !IsZero(last.x))))
                result |= (current.y <= -m_Epsilon ? INPUTFLAG.LSTICK_U :
                    (current.y >= m_Epsilon ? INPUTFLAG.LSTICK_D : 0));
        if (Mathf.Abs(current.x) >= m_Epsilon)
            if ((currentYActive && lastYIdle) || (IsZero(current.y) && !IsZero(last.y)) || Mathf.Abs(last.x) <= m_Epsilon)
                result |= (current.x >= m_Epsilon ? INPUTFLAG.LSTICK_R : (current.x <= -m_Epsilon ? INPUTFLAG.LSTICK_L : 0));
        // last is overwritten whether or not anything was reported, so the next call compares
        // against this frame.
        last = current;
        return result;
    }

    /// <summary>
    /// Uses its own 0.01 dead zone, which is much smaller than the 0.25 stick threshold.
    /// </summary>
    public static bool IsZero(float value) => math.abs(value) < 0.01f;
    public static bool GreaterThanZero(float value) => value > 0.01f;

    /// <summary>
    /// Update walks this table in order to read buttons by name. The trigger entries are read here
    /// as buttons and again in Update as axes.
    /// </summary>
    static readonly Tuple<INPUTFLAG, string>[] m_BaseInputLabel = new Tuple<INPUTFLAG, string>[]
    {
        new Tuple<INPUTFLAG, string>(INPUTFLAG.BASICATTACK, "X"),
        new Tuple<INPUTFLAG, string>(INPUTFLAG.HEAVYATTACK, "Y"),
        new Tuple<INPUTFLAG, string>(INPUTFLAG.DODGE, "B"),
        new Tuple<INPUTFLAG, string>(INPUTFLAG.JUMP, "A"),
        new Tuple<INPUTFLAG, string>(INPUTFLAG.GUARD, "RB"),
        new Tuple<INPUTFLAG, string>(INPUTFLAG.SPECIAL, "LB"),
        new Tuple<INPUTFLAG, string>(INPUTFLAG.LSHIFT, "TriggersL"),
        new Tuple<INPUTFLAG, string>(INPUTFLAG.RSHIFT, "TriggersR"),
        new Tuple<INPUTFLAG, string>(INPUTFLAG.OPTIONS, "Start")
    };

    //METHODS
    public void Assign(string suffix)
    {
        // The map is cleared first because Dictionary.Add throws on a duplicate key when Assign is
        // called again.
        Suffix = suffix; InputLabel.Clear();
        for (int i = 0; i < m_BaseInputLabel.Length; i++)
            InputLabel.Add(m_BaseInputLabel[i].Item1, m_BaseInputLabel[i].Item2 + Suffix);
        // Axis names are keyed by the axis flags, and Update looks them up by those keys.
        InputLabel.Add(INPUTFLAG.LSTICK_X, "L_XAxis" + Suffix);
        InputLabel.Add(INPUTFLAG.LSTICK_Y, "L_YAxis" + Suffix);
        InputLabel.Add(INPUTFLAG.RSTICK_X, "R_XAxis" + Suffix);
        InputLabel.Add(INPUTFLAG.RSTICK_Y, "R_YAxis" + Suffix);
        InputLabel.Add(INPUTFLAG.DPAD_X, "DPad_XAxis" + Suffix);
        InputLabel.Add(INPUTFLAG.DPAD_Y, "DPad_YAxis" + Suffix);
    }

    /// <summary>
    /// Null arguments are skipped, so either listener can be added alone.
    /// </summary>
    public void Subscribe(UnityAction<INPUTFLAG> events = null, UnityAction<INPUTFLAG> onChange = null)
    {
        if (events != null) m_InputEvents.AddListener(events);
        if (onChange != null) m_OnChange.AddListener(onChange);
    }

    public void Unsubscribe(UnityAction<INPUTFLAG> events = null, UnityAction<INPUTFLAG> onChange = null)
    {
        if (events != null) m_InputEvents.RemoveListener(events);
        if (onChange != null) m_OnChange.RemoveListener(onChange);
    }

    private void Update()
    {
        // Assign has not run yet, so no names are available to read.
        if (InputLabel.Count == 0) return;
        // Keeps the newest 15 entries and drops the older ones before this frame's entry is added,
        // so the history never exceeds 16.
        if(m_RecordedInputs.Count >= 16)
            m_RecordedInputs.RemoveRange(0, m_RecordedInputs.Count - 15);
        // released starts at NEGATIVE so any released flags are ORed onto it, and a release event
        // is sent only when it differs from that starting value.
        INPUTFLAG pressed = 0, released = INPUTFLAG.NEGATIVE;
        float time = Time.unscaledTime;

        INPUTFLAG analogLeft = GetAnalog(new float2(UnityEngine.Input.GetAxis(InputLabel[INPUTFLAG.LSTICK_X]), UnityEngine.Input.GetAxis(InputLabel[INPUTFLAG.LSTICK_Y])));
        INPUTFLAG analogRight = (INPUTFLAG)((int)GetAnalog(new float2(UnityEngine.Input.GetAxis(InputLabel[INPUTFLAG.RSTICK_X]), UnityEngine.Input.GetAxis(InputLabel[INPUTFLAG.RSTICK_Y]))) << 12);
        INPUTFLAG dpadState = (INPUTFLAG)((int)GetAnalog(new float2(UnityEngine.Input.GetAxis(InputLabel[INPUTFLAG.DPAD_X]), UnityEngine.Input.GetAxis(InputLabel[INPUTFLAG.DPAD_Y]))) << 23);
        INPUTFLAG buttonState = 0;

        // Reads the same axes again, now against the stored previous values, to find directions
        // that were just entered.
        pressed |= GetAnalogDelta(new float2(UnityEngine.Input.GetAxis(InputLabel[INPUTFLAG.LSTICK_X]), UnityEngine.Input.GetAxis(InputLabel[INPUTFLAG.LSTICK_Y])), ref m_LastAnalogLeft);
        pressed |= (INPUTFLAG)((int)GetAnalogDelta(new float2(UnityEngine.Input.GetAxis(InputLabel[INPUTFLAG.RSTICK_X]), UnityEngine.Input.GetAxis(InputLabel[INPUTFLAG.RSTICK_Y])), ref m_LastAnalogRight) << 12);
        pressed |= (INPUTFLAG)((int)GetAnalogDelta(new float2(UnityEngine.Input.GetAxis(InputLabel[INPUTFLAG.DPAD_X]), UnityEngine.Input.GetAxis(InputLabel[INPUTFLAG.DPAD_Y])), ref m_LastDPad) << 23);

        for (int i = 0; i < m_BaseInputLabel.Length; i++) CheckInput(InputLabel[m_BaseInputLabel[i].Item1], m_BaseInputLabel[i].Item1, ref buttonState, ref pressed, ref released);

        // A trigger above 0.01 goes into both held and pressed on every frame it stays held, so
        // each such frame is recorded and raised as a press.
        if (GreaterThanZero(UnityEngine.Input.GetAxis(InputLabel[INPUTFLAG.LSHIFT])))
        {
            buttonState |= INPUTFLAG.LSHIFT;
            pressed |= INPUTFLAG.LSHIFT;
        }

        if (GreaterThanZero(UnityEngine.Input.GetAxis(InputLabel[INPUTFLAG.RSHIFT])))
        {
            buttonState |= INPUTFLAG.RSHIFT;
            pressed |= INPUTFLAG.RSHIFT;
        }

        // These names have no suffix. Each Special_n button sets a face-button flag and a shift
        // flag together.
        CheckInput("Morph", INPUTFLAG.TRANSFORM, ref buttonState, ref pressed, ref released);
        CheckInput("Special_1", INPUTFLAG.BASICATTACK | INPUTFLAG.LSHIFT, ref buttonState, ref pressed, ref released);
        CheckInput("Special_2", INPUTFLAG.HEAVYATTACK | INPUTFLAG.LSHIFT, ref buttonState, ref pressed, ref released);
        CheckInput("Special_3", INPUTFLAG.JUMP | INPUTFLAG.LSHIFT, ref buttonState, ref pressed, ref released);
        CheckInput("Special_4", INPUTFLAG.DODGE | INPUTFLAG.LSHIFT, ref buttonState, ref pressed, ref released);
        CheckInput("Special_5", INPUTFLAG.BASICATTACK | INPUTFLAG.RSHIFT, ref buttonState, ref pressed, ref released);
        CheckInput("Special_6", INPUTFLAG.HEAVYATTACK | INPUTFLAG.RSHIFT, ref buttonState, ref pressed, ref released);
        CheckInput("Special_7", INPUTFLAG.JUMP | INPUTFLAG.RSHIFT, ref buttonState, ref pressed, ref released);
        CheckInput("Special_8", INPUTFLAG.DODGE | INPUTFLAG.RSHIFT, ref buttonState, ref pressed, ref released);

        // Only frames with at least one press are recorded.
        if (pressed != 0) { m_RecordedInputs.Add(new Input(pressed, time)); m_InputEvents.Invoke(pressed); }
        if (released != INPUTFLAG.NEGATIVE) m_InputEvents.Invoke(released);
        // Compared before the fields are overwritten below, so CurrentState still holds the
        // previous frame's state.
        if ((buttonState | analogLeft | analogRight | dpadState) != CurrentState) m_OnChange.Invoke(buttonState | analogLeft | analogRight | dpadState);

        m_Buttons = buttonState;
        m_AnalogLeft = analogLeft;
        m_AnalogRight = analogRight;
        m_DPad = dpadState;
    }

    /// <summary>
    /// ORs value into down, held or up according to Unity's GetButtonDown, GetButton and
    /// GetButtonUp for the named button.
    /// </summary>
    void CheckInput(string input, INPUTFLAG value, ref INPUTFLAG state, ref INPUTFLAG down, ref INPUTFLAG up)
    {
        if (UnityEngine.Input.GetButtonDown(input)) down |= value;
        if (UnityEngine.Input.GetButton(input)) state |= value;
        if (UnityEngine.Input.GetButtonUp(input)) up |= value;
    }
}
