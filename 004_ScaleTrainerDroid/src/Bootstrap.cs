/*
 * Sets the Android storage locations in CoreConfig before the shared startup runs. The base folder
 * is the app's personal folder, and a Temp subfolder and the database file sit inside it. It then
 * registers the Android platform service as a singleton and calls base.Start.
 */
using System;
using HockeyApp;
using ralnoVel.Core.Interfaces;
using ralnoVel.Droid;
using ralnoVel.Droid.Services;
using ScaleTrainer.Config;
using ScaleTrainer.Droid.Services;
using ScaleTrainer.Interfaces;
using Xamarin.Forms;

namespace ScaleTrainer.Droid
{
    public class Bootstrap : BootstrapRalnoVelPlatform
    {
        public override void Start()
        {
            var iocRegistrar = DependencyService.Get<IIoCGateway>();

            CoreConfig.BasePath = System.Environment
                .GetFolderPath(System.Environment.SpecialFolder.Personal);

            // CreateDirectory returns without error when the folder already exists, so later
            // starts pass through unchanged.
            System.IO.Directory.CreateDirectory(CoreConfig.BasePath);

            // Built by concatenation with a trailing slash, so a caller appending a file name gets
            // a path under Temp.
            CoreConfig.TempPath = System.Environment
                .GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Temp/";

            System.IO.Directory.CreateDirectory(CoreConfig.TempPath);

            CoreConfig.DatabasePath = System.IO.Path.Combine(CoreConfig.BasePath, "scaletrainer2.db3");
 
            iocRegistrar.Register<IPlatformService, ralnoVel.Droid.Services.PlatformService>().AsSingleton();

            base.Start();
        }
    }
}
