namespace ElroMex
{
    /// <summary>
    /// How far away a character can be seen; the value times half the sight distance is the cutoff.
    /// </summary>
    public enum VISIBILITY
    {
        NONE = 0,
        NEAR = 1,
        NORMAL = 2,
        FAR = 3,
        /// <summary>
        /// Ambient level of open tiles; covered tiles get the level below it.
        /// </summary>
        VISIBLE = NORMAL
    }
}
