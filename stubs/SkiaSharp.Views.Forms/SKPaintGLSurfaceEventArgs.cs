// Stand-in for SkiaSharp.Views.Forms' SKPaintGLSurfaceEventArgs: carries the offscreen surface
// that SKGLView paints into.
using System;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintGLSurfaceEventArgs : EventArgs
    {
        public SKPaintGLSurfaceEventArgs(SKSurface surface)
        {
            Surface = surface;
        }

        public SKSurface Surface { get; }
    }
}
