// Stand-in for Xamarin.Forms.Platform.Android's Xamarin.Forms.Forms: starts Forms on the stand-in
// Android. Init gives Forms its platform services (the main-thread looper, timers, text sizes),
// the device info and idiom, the system styles, and registers the renderers named by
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

        /// <summary>
        /// When no thread has been made the main thread yet (Looper.PrepareMainLooper), Init starts
        /// one of its own (Looper.StartMainThread), so Forms always has a main thread.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
                return;
            if (Looper.MainLooper == null)
                Looper.StartMainThread();

            Device.SetIdiom(TargetIdiom.Phone);
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new ResourcesProvider());
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }
}
