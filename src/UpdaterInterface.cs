/// <summary>
/// An item that UpdateManager calls once per phase; the flags say which phases it wants.
/// </summary>
public interface UpdaterInterface
{
    /// <summary>True to be called from Update.</summary>
    bool m_UseUpdate { get; }
    /// <summary>True to be called from FixedUpdate.</summary>
    bool m_UseFixedUpdate { get; }
    /// <summary>True to be called from LateUpdate.</summary>
    bool m_UseLateUpdate { get; }

    /// <summary>Called from UpdateManager.Update when m_UseUpdate is set.</summary>
    void UpdateMe();
    /// <summary>Called from UpdateManager.FixedUpdate when m_UseFixedUpdate is set.</summary>
    void FixedUpdateMe();
    /// <summary>Called from UpdateManager.LateUpdate when m_UseLateUpdate is set.</summary>
    void LateUpdateMe();
}
