namespace ElroMex
{
    /// <summary>
    /// Effect ids of the icons shown over an enemy's head (other overhead ids in use: 9, 10, 11, 13).
    /// </summary>
    public enum OverheadAnimationType
    {
        Notice = 8,
        Alert = 12,
        Terrified = 14,
        Avoid = 15
    }
}
