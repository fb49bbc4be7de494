namespace ElroMex
{
    /// <summary>
    /// How a fire group attacks: VOLLEY waits until the whole group can attack together.
    /// </summary>
    public enum FireGroupType
    {
        VOLLEY,
        BATTLE
    }
}
