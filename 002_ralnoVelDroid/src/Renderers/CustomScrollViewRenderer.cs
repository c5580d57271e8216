/*
 * Adds pinch zoom and a bindable zoom level to CustomScrollView on Android. The absolute zoom,
 * from 1 to MAX_MULTIPLIER, is kept in lastSetScale and in the element's CustomScale. During a
 * pinch the view is scaled visually by 1/mScale relative to lastSetScale, within bounds that
 * Normalize rebases at each gesture start. At the end ApplyScale removes the visual scale and
 * resizes every NewBaseView in the element tree instead. CustomScale changes made by the element
 * take the same path.
 */
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Views.Animations;
using ralnoVel.Core.Control;
using ralnoVel.Core.Control.Music.Base;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core;
using System;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;

[assembly: ExportRenderer(typeof(CustomScrollView), typeof(ralnoVel.Droid.Renderers.CustomScrollViewRenderer))]

namespace ralnoVel.Droid.Renderers
{
	public class CustomScrollViewRenderer : ScrollViewRenderer, ScaleGestureDetector.IOnScaleGestureListener
	{
		ScaleGestureDetector mScaleDetector;

		bool allowPinchZoom;

		float mScale = 1;

		private static float MAX_MULTIPLIER = 4.0f;

		public CustomScrollViewRenderer(Context context) : base(context)
		{
			mScaleDetector = new ScaleGestureDetector(Context, this);

			if (Element != null && ((CustomScrollView)Element).CustomScale != 1.0f)
				HandleScaleUpdate();
		}

		void HandlePropertyChangedEx(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.Equals(CustomScrollView.CustomScaleProperty.PropertyName) == true)
				HandleScaleUpdate();
		}

		void HandleScaleUpdate()
		{
			var scale = ((CustomScrollView)Element).CustomScale;

			// Out-of-range values are ignored. A value equal to lastSetScale was already applied,
			// which stops the CustomScale write in ScaleNewBaseViews from re-entering here.
			if (scale >= 1 && scale <= MAX_MULTIPLIER)
			{
				if (lastSetScale != scale)
				{
					// mScale is absolute here, so the bounds a pinch rebased go back to 1x to 4x.
					mScale = 1 / scale;
					MIN = 1 / MAX_MULTIPLIER;
					MAX = 1;

					ApplyScale(scale, 0, 0);
				}
			}

		}

		protected override void OnElementChanged(Xamarin.Forms.Platform.Android.VisualElementChangedEventArgs e)
		{
			base.OnElementChanged(e);

			if (e.OldElement != null)
				((CustomScrollView)e.OldElement).PropertyChanged -= HandlePropertyChangedEx;

			if (e.NewElement != null) {
				((CustomScrollView)e.NewElement).PropertyChanged += HandlePropertyChangedEx;

					var scale = ((CustomScrollView)e.NewElement).CustomScale;

				if (this.lastSetScale != scale)
				{
					if (scale >= 1 && scale <= MAX_MULTIPLIER)
						{
						mScale = 1 / scale;
						MIN = 1 / MAX_MULTIPLIER;
						MAX = 1;

						ApplyScale(scale, 0, 0);
					}
				}
			}
		}

		public override bool DispatchTouchEvent(MotionEvent e)
		{
			// The base dispatch always runs so scrolling still works; with pinch zoom allowed, the
			// detector's result replaces its result.
			var super = base.DispatchTouchEvent(e);

			if (((CustomScrollView)this.Element).AllowPinchZoom)
				return mScaleDetector.OnTouchEvent(e);

			return super;
		}

		public bool OnScale(ScaleGestureDetector detector)
		{
			var prevScale = mScale;

			// A spreading pinch gives a ScaleFactor above 1 and lowers mScale: 1.1 takes mScale
			// from 1 to 0.9, shown as zoom 1/0.9 ≈ 1.11.
			var deltaScale = 1.0f - detector.ScaleFactor;
			mScale += deltaScale;

			if (mScale < MIN)
				mScale = MIN;

			if (mScale > MAX)
				mScale = MAX;

			// A zero-length animation with FillAfter jumps straight to the new visual factor and
			// holds it.
			ScaleAnimation anim = new ScaleAnimation(1.0f / prevScale, 1.0f / mScale, 1.0f / prevScale, 1.0f / mScale, 0, 0);
			anim.Duration = 0;
			anim.FillAfter = true;
			this.StartAnimation(anim);

			return true;
		}

		float MIN = 1 / MAX_MULTIPLIER;
		float MAX = 1;

		public bool OnScaleBegin(ScaleGestureDetector detector)
		{
			DependencyService.Get<IPlatformDebug>().Error("Scale START+  mScale " + mScale + " Custom " + ((CustomScrollView)this.Element).CustomScale + " MIN " + MIN + " MAX " + MAX);

			Normalize(MIN, MAX, mScale);

			DependencyService.Get<IPlatformDebug>().Error("Scale START-  mScale " + mScale + " Custom " + ((CustomScrollView)this.Element).CustomScale + " MIN " + MIN + " MAX " + MAX);

			return true;
		}

		void Normalize(float min, float max, float scale)
		{
			// The new bounds are MIN / mScale and MAX / mScale. After HandleScaleUpdate(2), mScale
			// 0.5, MIN 0.25 and MAX 1 become 0.5 and 2, so the pinch factor stays between 0.5 and
			// 2 and the absolute zoom between 1 and 4.
			var oldScale = scale / min;
			var newMin = 1 / oldScale;
			var oldMax = max / scale;
			var newMax = oldMax;

			DependencyService.Get<IPlatformDebug>().Error("Scale NORMALIZE  min: " + min + " max: " + max
								 + " deltaScale: " + scale + "  newMin: " + newMin
								 + " newMax: " + newMax);
			MIN = newMin;
			MAX = newMax;
			mScale = 1;
		}

		public void OnScaleEnd(ScaleGestureDetector detector)
		{
			// A pinch ending at mScale 0.8 from lastSetScale 2 gives 1.25 × 2 = 2.5, pivoted at
			// the gesture focus.
			var normalisedScale = 1 / mScale;

			DependencyService.Get<IPlatformDebug>().Error("Scale END  mScale " + mScale + " min: " + MIN + " max: " + MAX);
			ApplyScale(normalisedScale * this.lastSetScale, detector.FocusX, detector.FocusY);
		}

		float lastSetScale = 1;

		void ApplyScale(float normalisedScale, float x, float y)
		{
			// Stored before ScaleNewBaseViews writes CustomScale, so the resulting property change
			// finds nothing new.
			this.lastSetScale = normalisedScale;

			// Going from normalisedScale to 1 in zero time leaves the view unscaled; the resized
			// content carries the zoom.
			ScaleAnimation anim = new ScaleAnimation(normalisedScale, 1, normalisedScale, 1, x, y);
			anim.Duration = 0;
			anim.FillAfter = true;
			this.StartAnimation(anim);

			ScaleNewBaseViews(this.Element, normalisedScale);

			(Element as CustomScrollView).Scale = 1;
		}

		void ScaleNewBaseViews(Element e, float normalisedScale)
		{
			var clampedScale = normalisedScale;

			if (clampedScale < 1.0f)
				clampedScale = 1.0f;

			if (clampedScale > MAX_MULTIPLIER)
				clampedScale = MAX_MULTIPLIER;

			(Element as CustomScrollView).CustomScale = clampedScale;

			if (e is NewBaseView)
			{
				(e as NewBaseView).CustomScale = clampedScale;

				if (((VisualElement)e).Height > 0 && ((VisualElement)e).Width > 0)
				{
					// A 1000-pixel-wide bitmap at zoom 2 with ScreenMultiplier 2 requests width
					// 1000.
					int bmpWidth = (e as NewBaseView).BmpWidth();
					int bmpHeight = (e as NewBaseView).BmpHeight();

					(e as NewBaseView).Aspect();

					(e as NewBaseView).HeightRequest = bmpHeight * clampedScale / BaseApp.ScreenMultiplier;
					(e as NewBaseView).WidthRequest = bmpWidth * clampedScale / BaseApp.ScreenMultiplier;

					// Inside a layout pass, ForceLayout is posted to run after the pass.
					if (this.IsInLayout)
					{
						Post(() =>
						{
							Xamarin.Forms.DependencyService.Get<IPlatformDebug>().Error("ScaleNewBaseViews  H " + ((VisualElement)e).Height + "  W "
												   + ((VisualElement)e).Width + "  MaxRenderX " + (e as NewBaseView).MaxRenderX + " normalisedScale " + (normalisedScale) + "  WR " + (e as NewBaseView).WidthRequest + "  HR " + (e as NewBaseView).HeightRequest + "  SW " + ralnoVel.Core.BaseApp.ScreenWidth + "  SH " + ralnoVel.Core.BaseApp.ScreenHeight + " DELAYED ");

								(e as NewBaseView).ForceLayout();
						});
					}
					else
					{
						Xamarin.Forms.DependencyService.Get<IPlatformDebug>().Error("ScaleNewBaseViews  H " + ((VisualElement)e).Height + "  W "
									   + ((VisualElement)e).Width + "  MaxRenderX " + (e as NewBaseView).MaxRenderX + " deltaScale " + (normalisedScale) + "  WR " + (e as NewBaseView).WidthRequest + "  HR " + (e as NewBaseView).HeightRequest + "  SW " + ralnoVel.Core.BaseApp.ScreenWidth + "  SH " + ralnoVel.Core.BaseApp.ScreenHeight + " NOW  ");

						(e as NewBaseView).ForceLayout();
					}
				}
			}
			else if (e is Xamarin.Forms.ILayoutController)
			{
				// Layouts are searched recursively, so each NewBaseView reachable through layout
				// children gets the same zoom.
				foreach (var c in (e as ILayoutController).Children)
				{
					ScaleNewBaseViews(c, normalisedScale);
				}
			}
		}
	}
}
