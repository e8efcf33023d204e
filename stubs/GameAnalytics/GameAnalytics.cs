// Stand-in for the GameAnalytics SDK: design events, recorded for the host.
using System.Collections.Generic;
using StandIn;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        /// <summary>
        /// Events are only recorded here; the SDK sends them to its service.
        /// </summary>
        public static void NewDesignEvent(string eventName)
        {
            Analytics.Events.Add((eventName, null));
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Analytics.Events.Add((eventName, eventValue));
        }
    }
}

namespace StandIn
{
    public static class Analytics
    {
        public static readonly List<(string Name, float? Value)> Events = new List<(string, float?)>();

        public static void Reset()
        {
            Events.Clear();
        }
    }
}
