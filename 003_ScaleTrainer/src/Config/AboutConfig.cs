/*
 * Registered with the Xamarin.Forms DependencyService by the assembly attribute, so a request for
 * IAboutSettings returns this class; every value comes from localized resource strings except the
 * fixed social link.
 */
using ralnoVel.Core.Interfaces;
using Strings = ScaleTrainer.Resources.Strings;

[assembly: Xamarin.Forms.Dependency(typeof(ScaleTrainer.Config.AboutConfig))]
namespace ScaleTrainer.Config
{
    public class AboutConfig: IAboutSettings
    {
        public string AppName() { return Strings.AppName; }
        public string MainDescription() { return Strings.AboutMessage; }
        public string TwitterLink() { return "https://twitter.com/example_handle"; }
        public string Copyright() { return Strings.AboutCopyright; }
    }
}
