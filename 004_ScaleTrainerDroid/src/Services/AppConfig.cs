using ralnoVel.Droid.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(ScaleTrainer.Droid.Services.AppConfig))]
namespace ScaleTrainer.Droid.Services
{
    /// <summary>
    /// The app's configuration values; none is set.
    /// </summary>
    public class AppConfig : IAppConfig
    {
        public string Key1 { get; set; } = "";
        public string Key2 { get; set; } = "";
        public string Key3 { get; set; } = "";
    }
}
