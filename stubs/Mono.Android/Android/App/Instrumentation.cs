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
        /// <summary>Makes the app's Application class as Android does, through its (IntPtr, JniHandleOwnership) constructor when it has one.</summary>
        public static Application NewApplication(Java.Lang.Class clazz, Context context)
        {
            var type = clazz.Type;
            var native = type.GetConstructor(new[] { typeof(IntPtr), typeof(JniHandleOwnership) });
            return (Application)(native != null
                ? native.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer })
                : Activator.CreateInstance(type));
        }

        /// <summary>Stand-in form: makes the activity of the class for the application, started by the intent.</summary>
        public Activity NewActivity(Java.Lang.Class clazz, Application application, Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(clazz.Type);
            activity.Application = application;
            activity.Intent = intent;
            Activity.Launched = activity;
            return activity;
        }

        public void CallApplicationOnCreate(Application app) => app.OnCreate();

        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.Create(icicle);

        public void CallActivityOnStart(Activity activity) => activity.Start();

        public void CallActivityOnRestart(Activity activity) => activity.Restart();

        public void CallActivityOnResume(Activity activity) => activity.Resume();

        public void CallActivityOnPause(Activity activity) => activity.Pause();

        public void CallActivityOnStop(Activity activity) => activity.Stop();

        public void CallActivityOnDestroy(Activity activity) => activity.Destroy();

        /// <summary>Stand-in form: hands an activity the result of an activity it started.</summary>
        public void CallActivityOnActivityResult(Activity activity, int requestCode, Result resultCode, Intent data) => activity.ActivityResult(requestCode, resultCode, data);
    }
}
