/*
 * Registered through the DependencyService as IAnalyticsConfig2; it names Firebase as the
 * analytics type and supplies a key chosen by platform and a single app id.
 */
using ralnoVel.Core.Enums;
using ralnoVel.Core.Interfaces;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ScaleTrainer.Config.AnalyticsConfig))]
namespace ScaleTrainer.Config
{
    public class AnalyticsConfig: IAnalyticsConfig2
    {
        public AnalyticsType AnalyticsType()
        {
            return ralnoVel.Core.Enums.AnalyticsType.Firebase;
        }

        public string Key()
        {
            // The platform is checked on each call; only Android has a key of its own, and iOS and
            // any other platform get the default branch's value.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return "<ANALYTICS_API_KEY_ANDROID>";
                case Device.iOS:
                    return "";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Unlike Key, the app id does not depend on the platform, so every platform gets the same
        /// value.
        /// </summary>
        public string AppId()
        {
            return "<ANALYTICS_APP_ID_ANDROID>";
        }
    }
}
