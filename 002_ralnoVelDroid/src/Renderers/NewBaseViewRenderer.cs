/*
 * Wraps a music view in a native Android view that paints the view's graphics bitmap, scaled by
 * its drawing scale. On each element change the renderer points the native view at the new element
 * and gives that element the native Invalidate as kickDraw, so the element can ask for a repaint.
 */
using Android.Content;
using Android.Graphics;
using ralnoVel.Core.Control.Music.Base;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

[assembly: ExportRenderer(typeof(NewBaseView), typeof(ralnoVel.Droid.Renderers.NewBaseViewRenderer))]

namespace ralnoVel.Droid.Renderers
{
	/// <summary>
	/// Shows a music view's bitmap at the view's zoom; the view's kickDraw has it drawn again.
	/// </summary>
	public class NewBaseViewRenderer : ViewRenderer<NewBaseView, NewBaseViewRenderer.BitmapView>
	{
		public NewBaseViewRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<NewBaseView> e)
		{
			base.OnElementChanged(e);

			// The native view is made once and then reused when the element changes.
			if (Control == null)
				SetNativeControl(new BitmapView(Context));

			// Element is set even when null; OnDraw then finds no graphics and draws nothing.
			Control.Element = e.NewElement;
			if (e.NewElement != null)
				e.NewElement.kickDraw = Control.Invalidate;
		}

		public class BitmapView : AView
		{
			public NewBaseView Element;

			public BitmapView(Context context) : base(context)
			{
			}

			protected override void OnDraw(Canvas canvas)
			{
				var graphics = Element?.GraphicsDelegate;
				if (graphics?.GetBitmap() is Bitmap bitmap)
				{
					canvas.Scale(graphics.DrawingScale, graphics.DrawingScale);
					canvas.DrawBitmap(bitmap, 0, 0, null);
				}
			}
		}
	}
}
