// Stand-in for UnityEngine.Analytics.Analytics (engine service): privacy switches held as set; nothing is sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Analytics
{
    /// <summary>Service settings; FlushEvents has nothing to send.</summary>
    public static class Analytics
    {
        public static bool deviceStatsEnabled { get; set; } = true;
        public static bool limitUserTracking { get; set; }

        public static AnalyticsResult FlushEvents() { return AnalyticsResult.Ok; }

        /// <summary>The one line an event prints: "Analytics: event nameKey=name key=value ...".</summary>
        internal static AnalyticsResult Report(string eventName, string nameKey, string name, IDictionary<string, object> eventData)
        {
            StringBuilder line = new StringBuilder("Analytics: ").Append(eventName);
            if (name != null) line.Append(' ').Append(nameKey).Append('=').Append(name);
            if (eventData != null)
                foreach (KeyValuePair<string, object> p in eventData)
                    line.Append(' ').Append(p.Key).Append('=').Append(Convert.ToString(p.Value, CultureInfo.InvariantCulture));
            Debug.Log(line.ToString());
            return AnalyticsResult.Ok;
        }
    }
}
