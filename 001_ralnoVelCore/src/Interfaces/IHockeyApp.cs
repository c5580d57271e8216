/*
 * Tracks events by name, optionally with string properties and numeric measurements.
 */
using System.Collections.Generic;

namespace ralnoVel.Core.Interfaces
{
    public interface IHockeyApp
    {
        void TrackEvent(string name);
        void TrackEvent(string eventName, Dictionary<string,string> properties, Dictionary<string, double> measurements = null);
    }
}
