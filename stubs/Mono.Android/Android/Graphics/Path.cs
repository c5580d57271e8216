// Stand-in for Mono.Android's Android.Graphics.Path: the outline is built in a SkiaSharp SKPath.
using SkiaSharp;

namespace Android.Graphics
{
    public class Path : Java.Lang.Object
    {
        internal SKPath Native { get; } = new SKPath();

        public Path()
        {
        }

        public void MoveTo(float x, float y)
        {
            Native.MoveTo(x, y);
        }

        public void LineTo(float x, float y)
        {
            Native.LineTo(x, y);
        }

        public void Close()
        {
            Native.Close();
        }
    }
}
