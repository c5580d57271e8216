// Stand-in for Mono.Android's Android.Graphics.Bitmap: the pixels live in a SkiaSharp SKBitmap, and
// Compress encodes them with SkiaSharp (a real PNG) instead of Android's encoder.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        internal SKBitmap Native { get; private set; }

        internal Bitmap(SKBitmap native)
        {
            Native = native;
        }

        public int Width => Native.Width;
        public int Height => Native.Height;

        /// <summary>
        /// There is no size check here, while Android throws IllegalArgumentException when width or
        /// height is zero or less.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(new SKBitmap(new SKImageInfo(width, height, config.ColorType, SKAlphaType.Premul)));
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var data = Native.Encode(format.Format, quality))
            {
                if (data == null)
                    return false;
                data.SaveTo(stream);
            }
            return true;
        }

        public void Recycle()
        {
            Native?.Dispose();
            Native = null;
        }

        public sealed class Config
        {
            internal SKColorType ColorType { get; }

            Config(SKColorType colorType)
            {
                ColorType = colorType;
            }

            public static Config Argb8888 { get; } = new Config(SKColorType.Rgba8888);
        }

        public sealed class CompressFormat
        {
            internal SKEncodedImageFormat Format { get; }

            CompressFormat(SKEncodedImageFormat format)
            {
                Format = format;
            }

            public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);
        }
    }
}
