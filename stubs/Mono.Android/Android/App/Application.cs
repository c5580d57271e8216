// Stand-in for Mono.Android's Android.App.Application: the app's process-wide context. The last
// application made is Application.Context (a plain one is made when a program asks before making
// its own); it tells its registered lifecycle callbacks what its activities do, as Android does.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        static Application current;
        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application()
        {
            current = this;
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : this()
        {
        }

        public static Context Context => current ?? new Application();

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Add(callback);

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Remove(callback);

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            foreach (var callback in callbacks.ToArray())
                call(callback);
        }

        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }
}
