// Stand-in for the vendor's AStats plugin (Flurry, Kontagent and MobileAppTracking analytics): nothing is sent
// anywhere; every event is recorded in PluginCalls.Sent and logged.
using System.Collections.Generic;

public static class AStats
{
    public static void Init()
    {
        PluginCalls.Record("AStats.Init");
    }

    public static class Flurry
    {
        public static void StartSession()
        {
            PluginCalls.Record("AStats.Flurry.StartSession");
        }

        public static void EndSession()
        {
            PluginCalls.Record("AStats.Flurry.EndSession");
        }

        public static void LogEvent(string eventId, string value)
        {
            PluginCalls.Record("AStats.Flurry.LogEvent", eventId, value);
        }

        public static void LogEvent(string eventId, Dictionary<string, string> parameters)
        {
            PluginCalls.Record("AStats.Flurry.LogEvent", eventId, parameters);
        }
    }

    public static class Kontagent
    {
        public static void StartSession()
        {
            PluginCalls.Record("AStats.Kontagent.StartSession");
        }

        public static void EndSession()
        {
            PluginCalls.Record("AStats.Kontagent.EndSession");
        }
    }

    public static class MobileAppTracking
    {
        public static void Init()
        {
            PluginCalls.Record("AStats.MobileAppTracking.Init");
        }

        public static void TrackAction(string action)
        {
            PluginCalls.Record("AStats.MobileAppTracking.TrackAction", action);
        }

        public static void RevenueTracking(string action, double revenue, string currency)
        {
            PluginCalls.Record("AStats.MobileAppTracking.RevenueTracking", action, revenue, currency);
        }
    }
}
