// Stand-in for Mono.Android's Android.App.Instrumentation: what the Android system does to start
// and run an app, for a host program (or a test) to call: make the application and an activity,
// and call their lifecycle methods one by one, in the order Android would.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public class Instrumentation : Java.Lang.Object
    {
        /// <summary>Makes the app's Application class as Android does, through its (IntPtr, JniHandleOwnership) constructor.</summary>
        public static Application NewApplication(Java.Lang.Class clazz, Context context)
            => (Application)Activator.CreateInstance(clazz.Type, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);

        /// <summary>Stand-in form: makes the activity of the class for the application, started by the intent.</summary>
        public Activity NewActivity(Java.Lang.Class clazz, Application application, Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(clazz.Type);
            activity.Application = application;
            Activity.Launched = activity;
            return activity;
        }

        public void CallApplicationOnCreate(Application app) => app.OnCreate();

        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.Create(icicle);

        public void CallActivityOnStart(Activity activity) => activity.Start();

        public void CallActivityOnResume(Activity activity) => activity.Resume();

        public void CallActivityOnPause(Activity activity) => activity.Pause();

        public void CallActivityOnStop(Activity activity) => activity.Stop();

        public void CallActivityOnDestroy(Activity activity) => activity.Destroy();
    }
}
