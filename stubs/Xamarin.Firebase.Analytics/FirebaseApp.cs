// Stand-in for Xamarin.Firebase.Common's FirebaseApp and FirebaseOptions: the apps initialised in
// this process, by name ("[DEFAULT]" for the first); the options are not kept, as nothing is sent
// to Firebase.
using System.Collections.Generic;
using Android.Content;

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        public const string DefaultAppName = "[DEFAULT]";
        static readonly List<FirebaseApp> apps = new List<FirebaseApp>();

        FirebaseApp(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static IList<FirebaseApp> GetApps(Context context)
        {
            lock (apps)
                return apps.ToArray();
        }

        public static FirebaseApp InitializeApp(Context context, FirebaseOptions options)
        {
            lock (apps)
            {
                if (apps.Exists(a => a.Name == DefaultAppName))
                    throw new System.InvalidOperationException("FirebaseApp name " + DefaultAppName + " already exists!");
                var app = new FirebaseApp(DefaultAppName);
                apps.Add(app);
                return app;
            }
        }
    }

    public sealed class FirebaseOptions : Java.Lang.Object
    {
        public sealed class Builder : Java.Lang.Object
        {
            public Builder SetApplicationId(string applicationId) => this;

            public Builder SetApiKey(string apiKey) => this;

            public FirebaseOptions Build() => new FirebaseOptions();
        }
    }
}
