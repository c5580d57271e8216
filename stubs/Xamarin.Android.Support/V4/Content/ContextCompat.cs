// Stand-in for Xamarin.Android.Support.v4's ContextCompat: asks the stand-in device's permission
// table; a drawable is the image file of that resource's name in Resources/drawable beside the
// program, decoded by SkiaSharp.
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using SkiaSharp;

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        public static Drawable GetDrawable(Context context, int id)
        {
            var name = context.Resources.GetResourceEntryName(id);
            var folder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "drawable");
            var file = !Directory.Exists(folder) ? null
                : Directory.EnumerateFiles(folder).FirstOrDefault(f => string.Equals(System.IO.Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
            if (file == null)
                throw new System.Collections.Generic.KeyNotFoundException("Resource ID #0x" + id.ToString("x"));
            return new BitmapDrawable(context.Resources, new Bitmap(SKBitmap.Decode(file)));
        }
    }
}
