/*
 * Registers the Android platform, debug and device services in the shared IoC container, and
 * measures the screen once so the device service holds its size in pixels, density-independent
 * units and inches. Start needs an IIoCGateway to be available from DependencyService before it
 * runs.
 */
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Services;
using ralnoVel.Droid.Services;
using Xamarin.Forms;

namespace ralnoVel.Droid
{
	public class BootstrapRalnoVelPlatform : IBootstrap
	{
		public virtual void Start()
		{
			var container = DependencyService.Get<IIoCGateway>();
			// Of the types registered here, only the platform service is marked as a singleton.
			container.Register<IPlatformService, PlatformService>().AsSingleton();
			container.Register<IPlatformDebug, PlatformDebug>();

			var deviceService = new DeviceService();

			// The window service comes back as a Java object, so it is cast to IWindowManager
			// before the default display's metrics are read.
			var windowManager = Android.Runtime.Extensions.JavaCast<Android.Views.IWindowManager>(Android.App.Application.Context.GetSystemService(Android.Content.Context.WindowService));
			var metrics = new Android.Util.DisplayMetrics();
			windowManager.DefaultDisplay.GetMetrics(metrics);

			deviceService.ScreenDimsPx = new Point { X = metrics.WidthPixels, Y = metrics.HeightPixels};
			// Example: 1080 px wide at density 2.625 gives about 411.4 dp, and at 420 dpi the
			// inches line gives 1080 / 420, about 2.57.
			deviceService.ScreenDimsDp = new Point { X = metrics.WidthPixels / metrics.Density, Y = metrics.HeightPixels / metrics.Density};
			deviceService.ScreenDimsInches = new Point { X = (float)metrics.WidthPixels / (int)metrics.DensityDpi, Y = (float)metrics.HeightPixels / (int)metrics.DensityDpi};

			container.Register<IDeviceService>(deviceService);
		}
	}
}
