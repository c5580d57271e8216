// Stand-in for Mono.Android's Android.Resource and Android.Manifest: the framework's resource ids
// and permission names the app uses, with Android's values.
namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Content = 16908290;
            public const int Home = 16908332;
        }

        public sealed class String
        {
            public const int Ok = 17039370;
        }
    }

    public sealed class Manifest
    {
        public sealed class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
