// Stand-in for Mono.Android's Android.Content.Res.AssetManager: opens the app's assets from the
// Assets folder that the build copies beside the program.
using System;
using System.IO;

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Assets");

        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(Root, fileName));
        }
    }
}
