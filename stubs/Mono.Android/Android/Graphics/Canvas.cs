// Stand-in for Mono.Android's Android.Graphics.Canvas: draws into its Bitmap through a SkiaSharp
// SKCanvas, so every call leaves real pixels.
using SkiaSharp;

namespace Android.Graphics
{
    public class Canvas : Java.Lang.Object
    {
        readonly SKCanvas native;

        public Canvas(Bitmap bitmap)
        {
            native = new SKCanvas(bitmap.Native);
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            native.DrawBitmap(bitmap.Native, left, top, paint?.Native);
        }

        public void DrawColor(Color color, PorterDuff.Mode mode)
        {
            native.DrawColor(color.ToSK(), mode.BlendMode);
        }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
            native.DrawLine(startX, startY, stopX, stopY, paint.Native);
        }

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
            native.DrawRect(SKRect.Create(left, top, right - left, bottom - top), paint.Native);
        }

        public void DrawOval(RectF oval, Paint paint)
        {
            native.DrawOval(oval.ToSK(), paint.Native);
        }

        public void DrawCircle(float cx, float cy, float radius, Paint paint)
        {
            native.DrawCircle(cx, cy, radius, paint.Native);
        }

        public void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint)
        {
            native.DrawArc(oval.ToSK(), startAngle, sweepAngle, useCenter, paint.Native);
        }

        public void DrawPath(Path path, Paint paint)
        {
            native.DrawPath(path.Native, paint.Native);
        }

        public void DrawText(string text, float x, float y, Paint paint)
        {
            native.DrawText(text, x, y, paint.Native);
        }

        public void Translate(float dx, float dy)
        {
            native.Translate(dx, dy);
        }

        public void Scale(float sx, float sy)
        {
            native.Scale(sx, sy);
        }

        public void Rotate(float degrees, float px, float py)
        {
            native.RotateDegrees(degrees, px, py);
        }

        public int Save()
        {
            return native.Save();
        }

        public void Restore()
        {
            native.Restore();
        }
    }
}
