using System;

/// <summary>
/// Input actions as bits. The left stick directions sit in the low bits; the right stick uses them
/// shifted by 12 and the d-pad shifted by 23. NEGATIVE marks a set of released inputs.
/// </summary>
[Flags]
public enum INPUTFLAG
{
    LSTICK_U = 1 << 0,
    LSTICK_D = 1 << 1,
    LSTICK_L = 1 << 2,
    LSTICK_R = 1 << 3,
    LSTICK_X = LSTICK_L | LSTICK_R,
    LSTICK_Y = LSTICK_U | LSTICK_D,

    UP = LSTICK_U,
    DOWN = LSTICK_D,
    LEFT = LSTICK_L,
    RIGHT = LSTICK_R,

    BASICATTACK = 1 << 4,
    HEAVYATTACK = 1 << 5,
    DODGE = 1 << 6,
    JUMP = 1 << 7,
    GUARD = 1 << 8,
    SPECIAL = 1 << 9,
    LSHIFT = 1 << 10,
    RSHIFT = 1 << 11,

    RSTICK_X = LSTICK_X << 12,
    RSTICK_Y = LSTICK_Y << 12,

    OPTIONS = 1 << 16,
    TRANSFORM = 1 << 17,

    DPAD_UP = LSTICK_U << 23,
    DPAD_X = LSTICK_X << 23,
    DPAD_Y = LSTICK_Y << 23,

    NEGATIVE = 1 << 31
}
