/*
 * Logs page views and events, either with a dictionary of arguments or as category, action, an
 * optional label and a value that defaults to -1.
 */
using System.Collections.Generic;

namespace ralnoVel.Core.Interfaces
{
    public interface IAnalytics
    {
        void LogPageView(string pageName);
        void LogEvent(string eventName, Dictionary<string, string> args);
        void LogEvent(string category, string action, string label = null, long value = -1);
    }
}
