// Stand-in for UserReportingMonitor (user-reporting plugin, global namespace): Trigger records and logs that a report was asked for.
using Unity.Cloud.UserReporting.Plugin;
using UnityEngine;

/// <summary>Base of monitors that ask for a user report when their condition holds.</summary>
public class UserReportingMonitor : MonoBehaviour
{
    /// <summary>Test view: how many times this monitor asked for a report.</summary>
    [System.NonSerialized] public int TriggerCount;

    public void Trigger()
    {
        TriggerCount++;
        if (UnityUserReporting.CurrentClient != null) UnityUserReporting.CurrentClient.ReportsRequested++;
        Debug.Log("UserReporting: report requested by " + ToString());
    }
}
