/*
 * Registered as the Xamarin.Forms dependency for IHockeyApp. It forwards event names, alone or
 * with string properties, to the HockeyApp metrics manager.
 */
using System.Collections.Generic;
using HockeyApp.Android.Metrics;
using ralnoVel.Core.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(ralnoVel.Droid.Services.HockeyAppService))]
namespace ralnoVel.Droid.Services
{
	public class HockeyAppService : IHockeyApp
	{
		#region IHockeyApp Implementation

		public void TrackEvent(string eventName)
		{
			MetricsManager.TrackEvent(eventName);
		}

		public void TrackEvent(string eventName, Dictionary<string, string> properties, Dictionary<string, double> measurements = null)
		{
			MetricsManager.TrackEvent(eventName, properties);
		}

		#endregion
	}
}
