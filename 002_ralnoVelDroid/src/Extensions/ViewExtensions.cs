/*
 * Runs an action once after a view's global layout, optionally waiting until chosen views measure
 * a nonzero width or height. Both overloads register a LayoutListener on the view's
 * ViewTreeObserver. The listener skips layout passes in which a required view still measures zero,
 * then unregisters itself and runs the action.
 */
using System;
using Android.Views;
using System.Linq;

namespace ralnoVel.Droid.Extensions
{
	public static class ViewExtensions
	{
		public static void OnLayoutOneShot(this View instance, Action action, bool requireWidthSet = false)
		{
			// With requireWidthSet the view itself must have a nonzero width; null means no width
			// wait.
			View[] viewsWithWidthToListenTo = requireWidthSet ? new[] { instance } : null;
			instance.ViewTreeObserver.AddOnGlobalLayoutListener(new LayoutListener(instance, action, viewsWithWidthToListenTo));
		}

		public static void OnLayoutOneShot(this View instance, Action action, View[] viewsMustHaveWidth, View[] viewsMustHaveHeight = null)
		{
			instance.ViewTreeObserver.AddOnGlobalLayoutListener(new LayoutListener(instance, action, viewsMustHaveWidth, viewsMustHaveHeight));
		}

		class LayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
		{
			private readonly Action _onLayoutAction;
			private readonly View _v;
			private readonly View[] _viewsWithHeight;
			private readonly View[] _viewsWithWidth;
			private readonly bool _keepListening;

			public LayoutListener(View v, Action onLayout,
								  View[] viewsWithWidth = null,
								  View[] viewsWithHeight = null,
								  bool keepListening = false)
			{
				_v = v;
				_onLayoutAction = onLayout;
				_viewsWithWidth = viewsWithWidth;
				_viewsWithHeight = viewsWithHeight;
				_keepListening = keepListening;
			}

			public void OnGlobalLayout()
			{
				//wait for everything we need to have an actual measurement, if so requested
				if (_viewsWithWidth != null && _viewsWithWidth.Any(v => v.Width == 0)
					|| _viewsWithHeight != null && _viewsWithHeight.Any(v => v.Height == 0))
					return;

				// Neither overload passes keepListening, so it is false and the first qualifying
				// pass removes the listener.
				if (!_keepListening)
				{

					_v.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
				}

				// Removal comes before the call, so a layout that the action triggers does not run
				// it again.
				_onLayoutAction?.Invoke();
			}
		}
	}
}
