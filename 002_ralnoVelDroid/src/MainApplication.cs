/*
 * Android application object that publishes itself through the static Application field and
 * listens to activity lifecycle callbacks. Each time an activity is created, started or resumed,
 * it becomes the CurrentActivity plugin's current activity. The remaining callbacks do nothing.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Plugin.CurrentActivity;
using System;

namespace ralnoVel.Droid
{
    [Application(Icon = "@drawable/icon")]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        public static Application Application;

        /// <summary>
        /// The Android runtime uses this JNI handle constructor when it creates the application
        /// from the Java side, so the static field is set before OnCreate runs.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer)
            : base(handle, transer)
        {

            Application = this;
        }



        public override void OnCreate()
        {
            base.OnCreate();
            // Without this registration none of the lifecycle callbacks below are invoked.
            RegisterActivityLifecycleCallbacks(this);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            // Callbacks stop after termination, so the plugin's activity is no longer updated.
            UnregisterActivityLifecycleCallbacks(this);
        }


        //IActivityLifecycleCallbacks methods
        public void OnActivityCreated(Android.App.Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;


        }
        public void OnActivityDestroyed(Activity activity)
        {

        }
        public void OnActivityPaused(Activity activity)
        {

        }
        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {

        }
        public void OnActivityStarted(Activity activity)
        {

            CrossCurrentActivity.Current.Activity = activity;
        }
        public void OnActivityStopped(Activity activity)
        {

        }


    }
}
