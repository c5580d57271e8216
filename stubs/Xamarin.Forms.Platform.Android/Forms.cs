// Stand-in for Xamarin.Forms.Platform.Android's Xamarin.Forms.Forms: starts Forms on the stand-in
// Android. Init gives Forms its platform services (the main-thread looper, timers, text sizes),
// the device info and idiom, the (empty) system resources, and registers the renderers named by
// [assembly: ExportRenderer] and the [assembly: Dependency] services of the loaded assemblies.
using System;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context { get; private set; }

        /// <summary>Called on the main thread (the activity's OnCreate), whose looper Forms then runs on.</summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
                return;

            Device.SetIdiom(TargetIdiom.Phone);
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo(activity);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new ResourcesProvider());
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }
}
