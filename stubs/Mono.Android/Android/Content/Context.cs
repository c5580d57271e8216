// Stand-in for Mono.Android's Android.Content.Context: what the app asks of its environment. The
// system services are the stand-in device's own (notifications, alarms, the window); permissions
// are the device's table (see Activity.RequestPermissions), less those ANDROID_DENY_PERMISSIONS
// names, as if taken back in the system settings; starting an activity prints the intent,
// as there is no other app to hand it to.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string NotificationService = "notification";
        public const string WindowService = "window";

        static readonly Resources SharedResources = new Resources();
        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>
        {
            [AlarmService] = new AlarmManager(),
            [NotificationService] = new NotificationManager(),
            [WindowService] = new Android.Views.WindowManager(),
        };

        /// <summary>Runtime permissions the user has granted on this device.</summary>
        internal static readonly HashSet<string> GrantedPermissions = new HashSet<string>();

        public virtual Resources Resources => SharedResources;

        public virtual Context ApplicationContext => Application.Context;

        /// <summary>The app's package: the namespace of its launcher activity.</summary>
        public virtual string PackageName => Activity.Launched?.GetType().Namespace?.ToLowerInvariant();

        public Java.Lang.Object GetSystemService(string name)
        {
            lock (services)
                return services.TryGetValue(name, out var service) ? service : null;
        }

        public Permission CheckSelfPermission(string permission)
        {
            lock (GrantedPermissions)
                return GrantedPermissions.Contains(permission) && !DeniedBySetting(permission) ? Permission.Granted : Permission.Denied;
        }

        /// <summary>True when the setting ANDROID_DENY_PERMISSIONS names the permission (full or short name).</summary>
        internal static bool DeniedBySetting(string permission)
        {
            return (Environment.GetEnvironmentVariable("ANDROID_DENY_PERMISSIONS") ?? "")
                .Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(d => d == permission || "android.permission." + d == permission);
        }

        public virtual void StartActivity(Intent intent)
        {
            Console.WriteLine("[activity] " + intent);
        }
    }

    public class ContextWrapper : Context
    {
    }
}
