/*
 * Sends page views and events to Firebase Analytics when the configuration from IAnalyticsConfig2
 * selects Firebase. Each public method first calls Init, which runs its setup only once per
 * object. Setup builds Firebase options from the configured app id and key, initialises the
 * default Firebase app if none exists yet, and stores the analytics instance in a static field
 * that all objects share. Logging is skipped while Key is empty or no analytics instance exists,
 * so with no configuration or another analytics type every call does nothing.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

using Firebase;
using Android.Content;
using Android.OS;
using Android.App;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Enums;
using ralnoVel.Droid.HockeyApp;
using Firebase.Analytics;

[assembly: Xamarin.Forms.Dependency(typeof(ralnoVel.Droid.Services.FBTracking))]
namespace ralnoVel.Droid.Services
{
	public class FBTracking : IAnalytics
	{
		/// <summary>
		/// Static, so a second FBTracking object finds the instance already set and skips the
		/// Firebase setup block.
		/// </summary>
		private static FirebaseAnalytics GAInstance;
		private static FirebaseApp FBApp;

		protected string Key {
			get;
			private set;
		}

		/// <summary>
		/// The flag is set before the configuration is read, so a missing configuration is not
		/// retried on later calls.
		/// </summary>
		private bool init = false;
		void Init()
		{
			if (!init)
			{
				init = true;
				var analytics = DependencyService.Get<IAnalyticsConfig2>();
				if (analytics != null)
				{
					if (analytics.AnalyticsType() == AnalyticsType.Firebase && GAInstance == null)
					{
						FirebaseOptions options = new FirebaseOptions.Builder()
							.SetApplicationId(analytics.AppId())
							.SetApiKey(analytics.Key())
							.Build();
						Key = analytics.Key();
						var bFound = false;
						// An existing app named "[DEFAULT]" means Firebase is already initialised
						// in this process, so InitializeApp is skipped and FBApp stays null.
						foreach (var app in FirebaseApp.GetApps(BaseHockeyFormsActivity.ActivityContext))
						{
							if (app.Name.Equals("[DEFAULT]"))
							{
								bFound = true;
							}
						}
						if (!bFound)
						{
							FBApp = FirebaseApp.InitializeApp(BaseHockeyFormsActivity.ActivityContext, options);
						}

						GAInstance = FirebaseAnalytics.GetInstance(BaseHockeyFormsActivity.ActivityContext);
						GAInstance.SetAnalyticsCollectionEnabled(true);
					}
				}
			}
		}
		public void LogPageView(string eventName)
		{
			Init();

			if (!string.IsNullOrEmpty(Key) && (GAInstance != null))
			{
				GAInstance.SetCurrentScreen(BaseHockeyFormsActivity.ActivityContext, eventName, eventName);
			}
		}

		public void LogEvent(string category, Dictionary<string, string> args)
		{
			Init();

			if (!string.IsNullOrEmpty(Key) && (GAInstance != null))
			{
				Bundle bundle = new Bundle();

				if (args != null)
				{
					foreach (var pair in args)
					{
						bundle.PutString(pair.Key, pair.Value);
					}
				}
				GAInstance.LogEvent(category, bundle);
			}
		}

		/// <summary>
		/// A value of -1 means no value, so no Value entry is written; a null category, action or
		/// label is also left out of the bundle.
		/// </summary>
		public void LogEvent(string category, string action, string label = null, long value = -1)
		{
			Init();
			if (!string.IsNullOrEmpty(Key) && (GAInstance != null))
			{
				Bundle bundle = new Bundle();

				if (category != null)
				{
					bundle.PutString("Category", category);
				}
				if (action != null)
				{
					bundle.PutString("Action", action);
				}
				if (label != null)
				{
					bundle.PutString("Label", label);
				}
				if (value != -1)
				{
					bundle.PutLong("Value", value);
				}
				// The category serves both as the event name and as the Category entry inside the
				// bundle.
				GAInstance.LogEvent(category, bundle);
			}
		}
	}
}
