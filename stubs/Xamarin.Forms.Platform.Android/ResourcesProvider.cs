// Stand-in for Xamarin.Forms.Platform.Android's system resources: the app uses none of the
// Device.Styles text styles, so the system resources are empty.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
