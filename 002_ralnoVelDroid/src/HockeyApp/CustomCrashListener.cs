/*
 * Makes HockeyApp upload crash reports without asking. Each report gets a description taken from
 * the static CachedCrashDetails, or a fixed header text when nothing is cached. Reading
 * Description clears the cache, so a cached text goes with one report only.
 */
using System.Text;
using HockeyApp.Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;

namespace ralnoVel.Droid.HockeyApp
{
	internal class CustomCrashListener : CrashManagerListener
	{
		public static string CachedCrashDetails;

		static Activity _hostActivity;
		public CustomCrashListener(Activity host)
		{
			_hostActivity = host;
		}

		public override bool ShouldAutoUploadCrashes()
		{
			return true;
		}

		public override string Description
		{
			get
			{
				string description = "";
				description = CachedCrashDetails;
				if (description == null)
				{
					description = this.GetCrashDescription;
				}
				CachedCrashDetails = null; //need to reset it regardless
				return description;
			}
		}

		public string GetCrashDescription
		{
			get
			{
				StringBuilder descriptionBuilder = new StringBuilder();
				descriptionBuilder.Append("DESCRIPTION: \n");
				descriptionBuilder.Append("\r");

				return descriptionBuilder.ToString();
			}
		}			
	}

}
