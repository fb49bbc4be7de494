namespace ElroMex
{
    /// <summary>
    /// Loadout indices of an enemy: IDLE while patrolling, WALK when alerted.
    /// </summary>
    public enum e_LoadOut
    {
        IDLE = 0,
        WALK = 1
    }
}
