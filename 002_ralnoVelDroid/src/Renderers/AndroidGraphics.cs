using System;
using Android.Graphics;
using ralnoVel.Core.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using Point = Xamarin.Forms.Point;
using Rect = Android.Graphics.Rect;

namespace ralnoVel.Droid.Renderers
{
	/// <summary>
	/// Draws the music views into an Android bitmap. Callers give view units; the bitmap holds
	/// them at the screen multiplier, so a view of 100 units is a bitmap of 100 × multiplier
	/// pixels. The drawing scale (the view's zoom) is kept for showing the bitmap and does not
	/// change its size.
	/// </summary>
	public class AndroidGraphics : IGraphics
	{
		const string MUSIC_FONT = "fonts/nwcv15.ttf";
		static Typeface musicTypeface;

		readonly float screenMultiplier;
		readonly Paint paint = new Paint { AntiAlias = true };
		Bitmap bitmap;
		Canvas canvas;
		Action redraw;
		Point? maxCanvasDims;

		public AndroidGraphics(float screenMultiplier)
		{
			this.screenMultiplier = screenMultiplier;
			paint.SetStyle(Paint.Style.Stroke);
		}

		public Color BackgroundColor { get; set; }

		public float DrawingScale { get; private set; } = 1;

		public int BmpWidth => bitmap?.Width ?? 0;
		public int BmpHeight => bitmap?.Height ?? 0;

		public float AspectRatio => BmpHeight > 0 ? (float)BmpWidth / BmpHeight : 0;

		public void SetDrawingScale(float scale)
		{
			DrawingScale = scale;
		}

		public void Dispose()
		{
			bitmap?.Recycle();
			bitmap = null;
			canvas = null;
			redraw = null;
		}

		public void OnRedrawAction(Action a)
		{
			redraw = a;
		}

		public object GetBitmap()
		{
			return bitmap;
		}

		/// <summary>
		/// Makes a new bitmap of the given size in view units (no larger than MaxCanvasDims) and
		/// redraws into it, since a new bitmap starts empty.
		/// </summary>
		public void SetSize(int width, int height)
		{
			var w = (int)(width * screenMultiplier);
			var h = (int)(height * screenMultiplier);
			if (maxCanvasDims.HasValue)
			{
				w = Math.Min(w, (int)maxCanvasDims.Value.X);
				h = Math.Min(h, (int)maxCanvasDims.Value.Y);
			}
			bitmap?.Recycle();
			bitmap = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
			canvas = new Canvas(bitmap);
			redraw?.Invoke();
		}

		public Point? MaxCanvasDims()
		{
			return maxCanvasDims;
		}

		public void SetMaxCanvasDims(int width, int height)
		{
			maxCanvasDims = new Point(width, height);
		}

		public void Invalidate()
		{
			redraw?.Invoke();
		}

		public void TranslateAndDraw()
		{
			redraw?.Invoke();
		}

		public void ClearAndRefresh()
		{
			canvas?.DrawColor(BackgroundColor.ToAndroid(), PorterDuff.Mode.Src);
			redraw?.Invoke();
		}

		/// <summary>
		/// The bitmap keeps its size until SetSize; there is no native view here to measure again.
		/// </summary>
		public void InvalidateMeasure()
		{
		}

		public void Save()
		{
			canvas?.Save();
		}

		public void Restore()
		{
			canvas?.Restore();
		}

		/// <summary>
		/// Writes the bitmap as a PNG, whatever the file's extension.
		/// </summary>
		public void Save(string path)
		{
			if (bitmap == null)
				return;
			using (var stream = new System.IO.FileStream(path, System.IO.FileMode.Create))
			{
				bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
			}
		}

		public void Clear(Color c)
		{
			canvas?.DrawColor(c.ToAndroid(), PorterDuff.Mode.Src);
		}

		public void Translate(int x, int y)
		{
			canvas?.Translate(x * screenMultiplier, y * screenMultiplier);
		}

		public void Rotate(float x, float y, float deg)
		{
			canvas?.Rotate(deg, x * screenMultiplier, y * screenMultiplier);
		}

		public void SetColor(Color c)
		{
			paint.Color = c.ToAndroid();
		}

		/// <summary>
		/// Unknown styles leave the paint unchanged.
		/// </summary>
		public void SetStyle(FillStyle style)
		{
			switch (style)
			{
				default:
					return;
				case FillStyle.Fill:
					paint.SetStyle(Paint.Style.Fill);
					break;
				case FillStyle.FillAndStroke:
					paint.SetStyle(Paint.Style.FillAndStroke);
					break;
				case FillStyle.Stroke:
					paint.SetStyle(Paint.Style.Stroke);
					break;
			}
		}

		public void SetStrokeWidth(float width)
		{
			paint.StrokeWidth = width * screenMultiplier;
		}

		public void DrawLine(float x1, float y1, float x2, float y2)
		{
			canvas?.DrawLine(x1 * screenMultiplier, y1 * screenMultiplier, x2 * screenMultiplier, y2 * screenMultiplier, paint);
		}

		public void DrawRect(float x, float y, Size size)
		{
			canvas?.DrawRect(x * screenMultiplier, y * screenMultiplier,
				(float)(x + size.Width) * screenMultiplier, (float)(y + size.Height) * screenMultiplier, paint);
		}

		public void DrawOval(float x, float y, Size size)
		{
			canvas?.DrawOval(new RectF(x * screenMultiplier, y * screenMultiplier,
				(float)(x + size.Width) * screenMultiplier, (float)(y + size.Height) * screenMultiplier), paint);
		}

		public void DrawCircle(float x, float y, float radius)
		{
			canvas?.DrawCircle(x * screenMultiplier, y * screenMultiplier, radius * screenMultiplier, paint);
		}

		public void DrawArc(float x, float y, float width, float height, float startAngle, float arcAngle)
		{
			canvas?.DrawArc(new RectF(x * screenMultiplier, y * screenMultiplier,
				(x + width) * screenMultiplier, (y + height) * screenMultiplier), startAngle, arcAngle, false, paint);
		}

		public void DrawPolyline(int[] xPoints, int[] yPoints, int nPoints)
		{
			for (var i = 1; i < nPoints; i++)
			{
				DrawLine(xPoints[i - 1], yPoints[i - 1], xPoints[i], yPoints[i]);
			}
		}

		/// <summary>
		/// Fills with the given colour through a paint of its own, so the current colour and style
		/// stay as they were.
		/// </summary>
		public void DrawFilledPoly(Point[] points, Color color)
		{
			if (canvas == null || points.Length == 0)
				return;
			var path = new Path();
			path.MoveTo((float)points[0].X * screenMultiplier, (float)points[0].Y * screenMultiplier);
			for (var i = 1; i < points.Length; i++)
			{
				path.LineTo((float)points[i].X * screenMultiplier, (float)points[i].Y * screenMultiplier);
			}
			path.Close();
			var fill = new Paint { AntiAlias = true, Color = color.ToAndroid() };
			fill.SetStyle(Paint.Style.Fill);
			canvas.DrawPath(path, fill);
		}

		/// <summary>
		/// Large, Medium and Small are 25, 16 and 8 units high; MusicSymbol draws with the music
		/// font, every other font with the default typeface.
		/// </summary>
		public void SetFont(FontName font, FontSize size = FontSize.Large)
		{
			var units = size == FontSize.Small ? 8 : size == FontSize.Medium ? 16 : 25;
			paint.TextSize = (int)(units * screenMultiplier);
			if (font == FontName.MusicSymbol)
			{
				if (musicTypeface == null)
					musicTypeface = Typeface.CreateFromAsset(Android.App.Application.Context.Resources.Assets, MUSIC_FONT);
				paint.SetTypeface(musicTypeface);
			}
			else
			{
				paint.SetTypeface(Typeface.Default);
			}
		}

		public void DrawString(string text, float x, float y)
		{
			SetStrokeWidth(1);
			canvas?.DrawText(text, x * screenMultiplier, y * screenMultiplier, paint);
		}

		/// <summary>
		/// Draws the text sized so that its glyphs are the given height, then goes back to the
		/// current text size.
		/// </summary>
		public void DrawString(string text, float x, float y, float height)
		{
			var currentSize = paint.TextSize;
			SetTextSizeForHeight(height, text, screenMultiplier);
			DrawString(text, x, y);
			paint.TextSize = currentSize;
		}

		public void DrawString(string s, int x, int y, float height)
		{
			DrawString(s, (float)x, (float)y, height);
		}

		/// <summary>
		/// Measures the text at size 48 and scales the size so that its glyphs are desiredHeight ×
		/// scale pixels high; returns the size of the text at that size, divided by scale. Empty
		/// text has no height and gives no usable size.
		/// </summary>
		public Size SetTextSizeForHeight(float desiredHeight, string text, float scale)
		{
			var bounds = new Rect();
			paint.TextSize = 48;
			paint.GetTextBounds(text, 0, text.Length, bounds);
			paint.TextSize = 48 * desiredHeight * scale / (bounds.Bottom - bounds.Top);
			paint.GetTextBounds(text, 0, text.Length, bounds);
			return new Size((bounds.Right - bounds.Left) / scale, (bounds.Bottom - bounds.Top) / scale);
		}

		/// <summary>
		/// The text's size in bitmap pixels at the current font, divided by customScale; x and y
		/// do not change it.
		/// </summary>
		public Size GetStringBounds(string text, int x, int y, double customScale)
		{
			var bounds = new Rect();
			paint.GetTextBounds(text, 0, text.Length, bounds);
			return new Size((bounds.Right - bounds.Left) / customScale, (bounds.Bottom - bounds.Top) / customScale);
		}
	}
}
