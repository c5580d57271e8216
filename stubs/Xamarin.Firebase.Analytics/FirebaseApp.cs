// Stand-in for Xamarin.Firebase.Common's FirebaseApp and FirebaseOptions: the apps initialised in
// this process, by name ("[DEFAULT]" for the first), with the options they were given; nothing
// is sent to Firebase.
using System.Collections.Generic;
using Android.Content;

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        public const string DefaultAppName = "[DEFAULT]";
        static readonly List<FirebaseApp> apps = new List<FirebaseApp>();

        FirebaseApp(string name, FirebaseOptions options)
        {
            Name = name;
            Options = options;
        }

        public string Name { get; }

        public FirebaseOptions Options { get; }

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
                var app = new FirebaseApp(DefaultAppName, options);
                apps.Add(app);
                return app;
            }
        }
    }

    public sealed class FirebaseOptions : Java.Lang.Object
    {
        FirebaseOptions(string applicationId, string apiKey)
        {
            ApplicationId = applicationId;
            ApiKey = apiKey;
        }

        public string ApplicationId { get; }

        public string ApiKey { get; }

        public sealed class Builder : Java.Lang.Object
        {
            string applicationId, apiKey;

            public Builder SetApplicationId(string applicationId)
            {
                this.applicationId = applicationId;
                return this;
            }

            public Builder SetApiKey(string apiKey)
            {
                this.apiKey = apiKey;
                return this;
            }

            public FirebaseOptions Build() => new FirebaseOptions(applicationId, apiKey);
        }
    }
}
