// Stand-in for Mono.Android's Android.App.Activity: a screen of the app. Its lifecycle methods are
// called by the host through Instrumentation, in Android's order, and tell the application's
// lifecycle callbacks; its window is a content view (Android.Resource.Id.Content) the size of the
// stand-in screen below the status bar, laid out on the main thread after the activity is resumed
// and again whenever a view asks, each pass telling the window's ViewTreeObserver. Runtime
// permission requests are answered by the stand-in user: "allow", unless the setting
// ANDROID_DENY_PERMISSIONS names the permission (full or short name, separated by commas or spaces).
using System;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Activity : ContextThemeWrapper
    {
        static readonly System.Collections.Generic.HashSet<string> deniedOnce = new System.Collections.Generic.HashSet<string>();
        DecorView decor;
        bool layoutPosted;

        /// <summary>The activity the host launched last.</summary>
        internal static Activity Launched;

        public Application Application { get; internal set; }

        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed { get; private set; }

        /// <summary>True once the window has been laid out after the first OnResume.</summary>
        internal bool IsAttached { get; private set; }

        internal ViewGroup Content => Decor.GetChildAt(0) as ViewGroup;

        DecorView Decor
        {
            get
            {
                if (decor == null)
                {
                    decor = new DecorView(this);
                    decor.AddView(new FrameLayout(this) { Id = Resource.Id.Content });
                }
                return decor;
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState) => Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));

        protected virtual void OnStart() => Application?.Dispatch(c => c.OnActivityStarted(this));

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
            Application?.Dispatch(c => c.OnActivityResumed(this));
            RequestLayoutPass();
        }

        protected virtual void OnPause() => Application?.Dispatch(c => c.OnActivityPaused(this));

        protected virtual void OnStop() => Application?.Dispatch(c => c.OnActivityStopped(this));

        protected virtual void OnDestroy()
        {
            IsDestroyed = true;
            Application?.Dispatch(c => c.OnActivityDestroyed(this));
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        /// <summary>Android's default for Back: the activity finishes.</summary>
        public virtual void OnBackPressed() => Finish();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public void Finish()
        {
            IsFinishing = true;
            Console.WriteLine("[activity] " + GetType().Name + " finishing");
        }

        public View FindViewById(int id) => Decor.Find(id);

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public void SetContentView(View view)
        {
            var content = Content;
            while (content.ChildCount > 0)
                content.RemoveView(content.GetChildAt(0));
            content.AddView(view);
        }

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
        internal void Restart() => OnRestart();
        internal void Resume() => OnResume();
        internal void Pause() => OnPause();
        internal void Stop() => OnStop();
        internal void Destroy() => OnDestroy();
        internal void ActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        /// <summary>Lays the window out on the main thread (once however often it is asked before it runs).</summary>
        internal void RequestLayoutPass()
        {
            if (layoutPosted || IsDestroyed)
                return;
            layoutPosted = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                layoutPosted = false;
                var metrics = new DisplayMetrics();
                Display.Default.GetMetrics(metrics);
                int width = metrics.WidthPixels, height = metrics.HeightPixels - Display.StatusBarPixels;
                Decor.Measure(View.MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
                Decor.Layout(0, Display.StatusBarPixels, width, Display.StatusBarPixels + height);
                IsAttached = true;
                Decor.ViewTreeObserver.DispatchOnGlobalLayout();
            });
        }

        /// <summary>The window's root view: a layout request anywhere in it asks the activity for a pass.</summary>
        sealed class DecorView : FrameLayout
        {
            readonly Activity activity;
            readonly ViewTreeObserver observer = new ViewTreeObserver();

            public DecorView(Activity activity) : base(activity)
            {
                this.activity = activity;
            }

            public override ViewTreeObserver ViewTreeObserver => observer;

            public override void RequestLayout()
            {
                base.RequestLayout();
                if (activity.IsAttached)
                    activity.RequestLayoutPass();
            }
        }
    }
}
