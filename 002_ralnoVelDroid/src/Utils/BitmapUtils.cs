/*
 * Looks up drawable resources by name in the app package and returns them either as a drawable or
 * as a bitmap, with an optional tint that recolours the bitmap. In both methods, a name with no
 * matching resource gives null.
 */
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;
using Color = Xamarin.Forms.Color;

namespace ralnoVel.Droid.Utils
{
	public static class BitmapUtils
	{
		public static Drawable ResourceNameToDrawable(string aName)
		{
			Drawable drawable = null;

			var context = Application.Context;
			var appResources = context.Resources;
			// GetIdentifier returns 0 when no drawable has this name, so only ids above 0 are
			// loaded.
			var resourceId = appResources.GetIdentifier(aName, "drawable", context.PackageName);

			if (resourceId > 0)
			{
				drawable = ContextCompat.GetDrawable(context, resourceId);

			}

			return drawable;
		}

		public static Bitmap ResourceNameToBitmap(string aName, Color? tint = null)
		{
			Bitmap bm = null;

			var context = Application.Context;
			var appResources = context.Resources;
			var resourceId = appResources.GetIdentifier(aName, "drawable", context.PackageName);

			if (resourceId > 0)
			{
				// Only a bitmap drawable yields a bitmap. A vector or other drawable turns the
				// cast into null, and the method then returns null.
				var dr = ContextCompat.GetDrawable(context, resourceId) as BitmapDrawable;

				if (dr != null)
				{
					bm = dr.Bitmap;
				}
				if (bm != null && tint != null)
				{
					var paint = new Paint();
					// SrcIn keeps each pixel's alpha from the source and takes its colour from the
					// tint, so the shape is kept in a single colour. The source bitmap is left
					// unchanged, and a new ARGB_8888 copy is returned.
					paint.SetColorFilter(new PorterDuffColorFilter(tint.Value.ToAndroid(), PorterDuff.Mode.SrcIn));
					var bitmapNew = Bitmap.CreateBitmap(bm.Width, bm.Height, Bitmap.Config.Argb8888);
					var canvasNew = new Canvas(bitmapNew);
					canvasNew.DrawBitmap(bm, 0, 0, paint);
					return bitmapNew;
				}
			}

			return bm;
		}
	}
}
