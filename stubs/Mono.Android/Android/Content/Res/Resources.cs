// Stand-in for Mono.Android's Android.Content.Res.Resources: gives the app's assets.
namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public AssetManager Assets { get; } = new AssetManager();
    }
}
