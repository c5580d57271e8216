using ralnoVel.Core.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(ScaleTrainer.Droid.Services.HockeyAppConfig))]
namespace ScaleTrainer.Droid.Services
{
    /// <summary>
    /// The HockeyApp app id crash reporting and usage metrics register with.
    /// </summary>
    public class HockeyAppConfig : IHockeyAppConfig
    {
        public string Id()
        {
            return "<HOCKEYAPP_APP_ID_ANDROID>";
        }
    }
}
