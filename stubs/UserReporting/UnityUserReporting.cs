// Stand-in for the user-reporting plugin (Unity.Cloud.UserReporting.Plugin): configuring creates a client and logs a line; nothing is sent.
using UnityEngine;

namespace Unity.Cloud.UserReporting
{
    /// <summary>The reporting client that Configure creates.</summary>
    public class UserReportingClient { }
}

namespace Unity.Cloud.UserReporting.Plugin
{
    /// <summary>Entry to the plugin: Configure creates the current client and logs one line.</summary>
    public static class UnityUserReporting
    {
        public static UserReportingClient CurrentClient { get; set; }

        public static void Configure()
        {
            CurrentClient = new UserReportingClient();
            Debug.Log("UserReporting: configured");
        }
    }
}
