// Stand-in for UserReportingMonitor (user-reporting plugin, global namespace): Trigger logs that a report was asked for.
using UnityEngine;

/// <summary>Base of monitors that ask for a user report when their condition holds.</summary>
public class UserReportingMonitor : MonoBehaviour
{
    public void Trigger()
    {
        Debug.Log("UserReporting: report requested by " + ToString());
    }
}
