// Stand-in for UnityEngine.Analytics.AnalyticsEvent (engine service): standard events print one line each; nothing is sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    /// <summary>Standard game events, reported as "Analytics: level_start level_name=... key=value ...".</summary>
    public static class AnalyticsEvent
    {
        public static AnalyticsResult GameOver(string name = null, IDictionary<string, object> eventData = null) { return Analytics.Report("game_over", "name", name, eventData); }
        public static AnalyticsResult LevelStart(string name, IDictionary<string, object> eventData = null) { return Analytics.Report("level_start", "level_name", name, eventData); }
        public static AnalyticsResult LevelComplete(string name, IDictionary<string, object> eventData = null) { return Analytics.Report("level_complete", "level_name", name, eventData); }
        public static AnalyticsResult LevelFail(string name, IDictionary<string, object> eventData = null) { return Analytics.Report("level_fail", "level_name", name, eventData); }
        public static AnalyticsResult LevelQuit(string name, IDictionary<string, object> eventData = null) { return Analytics.Report("level_quit", "level_name", name, eventData); }
    }
}
