using Unity.Cloud.UserReporting.Plugin;
using UnityEngine;

/// <summary>
/// The UserReportingConfigureOnly is a component sample that configures
/// User Reporting without showing or binding user interface.
/// </summary>
public class UserReportingConfigureOnly : MonoBehaviour
{
    private void Start()
    {
        // Configures only when no client exists yet, so an existing client is kept.
        if (UnityUserReporting.CurrentClient == null)
        {                
            UnityUserReporting.Configure();
        }
    }
}
