// Stand-in for the platform services Xamarin.Forms.Platform.Android gives Forms: BeginInvokeOnMainThread
// and timers run on the stand-in's main-thread looper (Android.OS.Looper), assemblies are the
// loaded ones, and sizes are those of an Android phone's text, worked out from the text itself
// since there is no screen to measure on.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    class AndroidPlatformServices : IPlatformServices
    {
        static readonly Handler main = new Handler(Looper.MainLooper);

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => main.Post(action);

        public Ticker CreateTicker() => new LooperTicker(main);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>Android's text sizes, in dp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => NativeSize.Measure(view, widthConstraint, heightConstraint);

        /// <summary>Only the image cache of a UriImageSource asks for these; the app shows no image from a link.</summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>Android starts the app that views the link; the stand-in prints the intent.</summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[intent] " + global::Android.Content.Intent.ActionView + " " + uri);

        public void QuitApplication() => (Forms.Context as global::Android.App.Activity)?.Finish();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            long millis = (long)interval.TotalMilliseconds;
            Action tick = null;
            tick = () =>
            {
                if (callback())
                    main.PostDelayed(tick, millis);
            };
            main.PostDelayed(tick, millis);
        }

        /// <summary>Forms' animation ticker, beating every 16 ms on the main thread while enabled.</summary>
        sealed class LooperTicker : Ticker
        {
            readonly Handler handler;
            bool enabled;

            public LooperTicker(Handler handler)
            {
                this.handler = handler;
            }

            protected override void EnableTimer()
            {
                if (enabled)
                    return;
                enabled = true;
                handler.PostDelayed(Beat, 16);
            }

            protected override void DisableTimer() => enabled = false;

            void Beat()
            {
                if (!enabled)
                    return;
                SendSignals();
                handler.PostDelayed(Beat, 16);
            }
        }
    }
}
