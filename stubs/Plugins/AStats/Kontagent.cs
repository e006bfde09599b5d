// Stand-in for the vendor's Zenmetor.Kontagent analytics plugin: nothing is sent anywhere; every event is
// recorded in PluginCalls.Sent and logged.
using System.Collections.Generic;

namespace Zenmetor.Kontagent
{
    public static class Kontagent
    {
        public static void LogEvent(string name, string st1, string st2)
        {
            PluginCalls.Record("Kontagent.LogEvent", name, st1, st2);
        }

        public static void LogEvent(string name, string st1, string st2, string st3, int? value)
        {
            PluginCalls.Record("Kontagent.LogEvent", name, st1, st2, st3, value);
        }

        public static void LogEvent(string name, string st1, string st2, string st3, int? value,
                                    Dictionary<string, string> data)
        {
            PluginCalls.Record("Kontagent.LogEvent", name, st1, st2, st3, value, data);
        }

        public static void LogEvent(string name, string st1, string st2, string st3, int? level, int value)
        {
            PluginCalls.Record("Kontagent.LogEvent", name, st1, st2, st3, level, value);
        }

        public static void LogEvent(string name, string st1, string st2, string st3, int? level, int value,
                                    Dictionary<string, string> data)
        {
            PluginCalls.Record("Kontagent.LogEvent", name, st1, st2, st3, level, value, data);
        }

        public static void RevenueTracking(int cents)
        {
            PluginCalls.Record("Kontagent.RevenueTracking", cents);
        }
    }
}
