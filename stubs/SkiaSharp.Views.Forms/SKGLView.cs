// Stand-in for SkiaSharp.Views.Forms' SKGLView: there is no GL surface here, so InvalidateSurface
// paints into an offscreen raster SKSurface of the view's size in pixels, as a GL surface on the
// screen would be, and raises PaintSurface with it.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKGLView : View
    {
        public event EventHandler<SKPaintGLSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// Paints the view now when it has a size; an unsized view has nothing to paint on.
        /// </summary>
        public void InvalidateSurface()
        {
            if (Width <= 0 || Height <= 0)
            {
                return;
            }
            var density = Device.Info.ScalingFactor;
            var info = new SKImageInfo((int)Math.Ceiling(Width * density), (int)Math.Ceiling(Height * density));
            using (var surface = SKSurface.Create(info))
            {
                PaintSurface?.Invoke(this, new SKPaintGLSurfaceEventArgs(surface));
                surface.Canvas.Flush();
            }
        }
    }
}
