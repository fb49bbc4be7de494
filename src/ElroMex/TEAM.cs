namespace ElroMex
{
    /// <summary>
    /// Sides of the fight; the values 0 to 2 index per-team arrays.
    /// </summary>
    public enum TEAM
    {
        HUNTER = 0,
        MONSTER = 1,
        NEUTRAL = 2
    }
}
