// Stand-in for Mono.Android's Android.App.Activity: a screen of the app. Its lifecycle methods are
// called by the host through Instrumentation, in Android's order, and tell the application's
// lifecycle callbacks; its window is a content view (Android.Resource.Id.Content) the size of the
// stand-in screen below the status bar, laid out once on the main thread after the activity is
// resumed, which then tells the window's ViewTreeObserver. Runtime permission requests are answered
// by the stand-in user: "allow", unless the setting ANDROID_DENY_PERMISSIONS names the permission
// (full or short name, separated by commas or spaces).
using System;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Activity : ContextThemeWrapper
    {
        static readonly System.Collections.Generic.HashSet<string> deniedOnce = new System.Collections.Generic.HashSet<string>();
        FrameLayout content;

        /// <summary>The activity the host launched last.</summary>
        internal static Activity Launched;

        public Application Application { get; internal set; }

        FrameLayout Content => content ??= new FrameLayout(this) { Id = Resource.Id.Content };

        protected virtual void OnCreate(Bundle savedInstanceState) => Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));

        protected virtual void OnStart() => Application?.Dispatch(c => c.OnActivityStarted(this));

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
            Application?.Dispatch(c => c.OnActivityResumed(this));
            new Handler(Looper.MainLooper).Post(() =>
            {
                var metrics = Resources.DisplayMetrics;
                Content.Layout(0, Display.StatusBarPixels, metrics.WidthPixels, metrics.HeightPixels);
                Content.ViewTreeObserver.DispatchOnGlobalLayout();
            });
        }

        protected virtual void OnPause() => Application?.Dispatch(c => c.OnActivityPaused(this));

        protected virtual void OnStop() => Application?.Dispatch(c => c.OnActivityStopped(this));

        protected virtual void OnDestroy() => Application?.Dispatch(c => c.OnActivityDestroyed(this));

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        /// <summary>Android's default for Back: the activity finishes.</summary>
        public virtual void OnBackPressed() => Finish();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public void Finish() => Console.WriteLine("[activity] " + GetType().Name + " finishing");

        public View FindViewById(int id) => Content.Find(id);

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public void SetContentView(View view) => Content.AddView(view);

        public bool ShouldShowRequestPermissionRationale(string permission)
        {
            lock (deniedOnce)
                return deniedOnce.Contains(permission);
        }

        /// <summary>
        /// The stand-in user answers on the main thread after the call returns, as the system
        /// dialog would, through OnRequestPermissionsResult.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = permissions.Select(p =>
            {
                bool deny = DeniedBySetting(p);
                Console.WriteLine("[permission] " + p + (deny ? " denied" : " allowed"));
                lock (deniedOnce)
                {
                    if (deny) deniedOnce.Add(p); else deniedOnce.Remove(p);
                }
                lock (GrantedPermissions)
                {
                    if (deny) GrantedPermissions.Remove(p); else GrantedPermissions.Add(p);
                }
                return deny ? Permission.Denied : Permission.Granted;
            }).ToArray();
            new Handler(Looper.MainLooper).Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        internal void Create(Bundle state) => OnCreate(state);
        internal void Start() => OnStart();
        internal void Resume() => OnResume();
        internal void Pause() => OnPause();
        internal void Stop() => OnStop();
        internal void Destroy() => OnDestroy();
    }
}
