/*
 * Loads SkiaSharp typefaces from Android assets and measures text with Android's own Paint, so
 * that Skia drawing code can use fonts shipped inside the app package.
 */
using System;
using System.IO;
using Android.Graphics;
using ralnoVel.Core.Interfaces;
using SkiaSharp;

[assembly: Xamarin.Forms.Dependency(typeof(ralnoVel.Droid.Services.PlatformSkia))]
namespace ralnoVel.Droid.Services
{
	public class PlatformSkia : IPlatformSkia
	{
		#region IPlatformSkia Implementation

		public SKTypeface LoadTypefaceFromAsset(string path)
		{
			SKTypeface aTypeface = null;
			using (var stream = Android.App.Application.Context.Resources.Assets.Open(path))
			{
				// The asset is copied into memory and rewound to position 0, so the typeface reads
				// from the start of a buffer that stays open after the using block closes the
				// asset stream.
				var mem = new MemoryStream();
				stream.CopyTo(mem);
				mem.Flush();
				mem.Position = 0;
				aTypeface = SKTypeface.FromStream(mem);
			}
			return aTypeface;
		}

		public SKRect GetTextBounds(string s, int index, int len, float textSize, string assetPath)
		{
			var aTextBounds = new Android.Graphics.Rect();
			var paint = new Android.Graphics.Paint();
			// With a null asset path, the text is measured with the paint's default typeface.
			if (assetPath != null)
			{
				paint.SetTypeface(Typeface.CreateFromAsset(Android.App.Application.Context.Resources.Assets, assetPath));
			}
			paint.TextSize = textSize;
			paint.GetTextBounds(s, index, len, aTextBounds);
			// The bounds are relative to the text origin on the baseline, so Top is usually
			// negative; the values are copied unchanged into the SKRect.
			return new SKRect(aTextBounds.Left, aTextBounds.Top, aTextBounds.Right, aTextBounds.Bottom);
		}

		#endregion
	}
}
