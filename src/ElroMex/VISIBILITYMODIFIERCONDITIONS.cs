using System;

namespace ElroMex
{
    /// <summary>
    /// Conditions of a visibility modifier; FACING applies only together with LINE_OF_SIGHT.
    /// </summary>
    [Flags]
    public enum VISIBILITYMODIFIERCONDITIONS
    {
        NONE = 0,
        LINE_OF_SIGHT = 1 << 0,
        FACING = 1 << 1
    }
}
