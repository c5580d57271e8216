// Stand-in for the Android system: does for the app what Android does when it is launched. It
// finds the [Application] class and the [Activity(MainLauncher = true)] class among the app's
// assemblies (as Android reads them from the manifest), makes them on the main thread and runs
// the activity's start: OnCreate(null), OnStart, OnResume. The stand-ins print what a person
// would see: the page shown, toasts, snackbars, notifications.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;

namespace AndroidHost
{
    public static class Host
    {
        /// <summary>
        /// The main thread the app runs on.
        /// </summary>
        public static Handler MainThread { get; private set; }

        /// <summary>
        /// Starts the app: the main thread (if none runs yet), the application, then the launcher
        /// activity up to OnResume; returns once its first layout has run.
        /// </summary>
        public static Activity Launch()
        {
            MainThread = new Handler(Looper.MainLooper ?? Looper.StartMainThread());
            // Android gives every installed app its own files folder, which Personal names.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
            var types = Directory.GetFiles(AppContext.BaseDirectory, "*.dll")
                .Select(TryLoad).Where(a => a != null)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .ToList();
            var appType = types.First(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            var activityType = types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

            var instrumentation = new Instrumentation();
            Activity activity = null;
            MainThread.PostAndWait(() =>
            {
                var app = Instrumentation.NewApplication(Java.Lang.Class.FromType(appType), null);
                instrumentation.CallApplicationOnCreate(app);
                activity = instrumentation.NewActivity(Java.Lang.Class.FromType(activityType), app, new Intent(app, activityType));
                instrumentation.CallActivityOnCreate(activity, null);
                instrumentation.CallActivityOnStart(activity);
                instrumentation.CallActivityOnResume(activity);
            });
            // The first layout and the first page's Appearing are posted after OnResume.
            MainThread.PostAndWait(() => { });
            return activity;
        }

        /// <summary>
        /// Takes the activity down as Android does when the app goes away: OnPause, OnStop,
        /// OnDestroy.
        /// </summary>
        public static void Close(Activity activity)
        {
            var instrumentation = new Instrumentation();
            MainThread.PostAndWait(() =>
            {
                instrumentation.CallActivityOnPause(activity);
                instrumentation.CallActivityOnStop(activity);
                instrumentation.CallActivityOnDestroy(activity);
            });
        }

        static Assembly TryLoad(string path)
        {
            try
            {
                return Assembly.Load(AssemblyName.GetAssemblyName(path));
            }
            catch (Exception e) when (e is BadImageFormatException || e is IOException)
            {
                // Not a .NET assembly, or one whose dependencies are not here: not part of the app.
                return null;
            }
        }

        /// <summary>
        /// Runs the app until the input ends.
        /// </summary>
        public static void Main(string[] args)
        {
            var activity = Launch();
            while (Console.In.ReadLine() != null)
            {
            }
            Close(activity);
            Looper.MainLooper.QuitSafely();
        }
    }
}
