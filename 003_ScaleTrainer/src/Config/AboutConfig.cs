using ralnoVel.Core.Interfaces;
using Pnu = ScaleTrainer.Resources.Strings;

[assembly: Xamarin.Forms.Dependency(typeof(ScaleTrainer.Config.AboutConfig))]
namespace ScaleTrainer.Config
{
    /// <summary>
    /// Gives the about-page settings from the app's resource strings.
    /// </summary>
    public class AboutConfig: IAboutSettings
    {
        public string AppName() { return Pnu.AppName; }
        public string MainDescription() { return Pnu.AboutMessage; }
        public string TwitterLink() { return "https://twitter.com/example_handle"; }
        public string Copyright() { return Pnu.AboutCopyright; }
    }
}
