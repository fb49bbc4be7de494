namespace ElroMex
{
    /// <summary>
    /// Shape of a formation of ranked units.
    /// </summary>
    public enum RankFormation
    {
        ThreeByThree,
        ThreeByTwo,
        TwoByTwo
    }
}
