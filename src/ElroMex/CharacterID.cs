namespace ElroMex
{
    /// <summary>
    /// Which character or form; the player's value is its loadout index (0 human, 1 monster).
    /// </summary>
    public enum CharacterID
    {
        HUMAN = 0,
        MONSTER = 1,
        KNIGHT = 2
    }
}
