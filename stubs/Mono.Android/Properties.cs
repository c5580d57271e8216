// Stand-in for Mono.Android: its sibling stand-ins (the support library, Forms' Android platform,
// ads) reach the stand-in device's parts (screen, content view, printing) through internals.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Xamarin.Android.Support")]
[assembly: InternalsVisibleTo("Xamarin.Forms.Platform.Android")]
[assembly: InternalsVisibleTo("Xamarin.GooglePlayServices.Ads")]
