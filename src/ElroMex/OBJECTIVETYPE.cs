using System;

namespace ElroMex
{
    /// <summary>
    /// What an objective does; values combine as flags.
    /// </summary>
    [Flags]
    public enum OBJECTIVETYPE
    {
        NONE = 0,
        GOTO = 1 << 0,
        BREAK_IF_AGGRO = 1 << 1,
        BREAK_IF_MORALE_RESTORED = 1 << 2,
        RAISE_ALARM = 1 << 3,
        SPAWN_OVERHEAD = 1 << 4,
        THINK = 1 << 5,
        BECOME_TERRIFIED = 1 << 6,
        BECOME_ALERT = 1 << 7,
        CLEAR_ALERT = 1 << 8,
        CLEAR_TERROR = 1 << 9,
        PATROL_POSITION = 1 << 10,
        /// <summary>
        /// May be replaced by newer information about the target.
        /// </summary>
        PROGRESSIVE = 1 << 11
    }
}
