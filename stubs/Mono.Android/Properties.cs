// Stand-in for Mono.Android: its sibling stand-in for the support library builds the stand-in
// device's notifications and bitmaps through internals.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Xamarin.Android.Support")]
