// Stand-in for Xamarin.Forms.Platform.Android's renderer bases: a renderer is an Android view that
// is given a Forms element (SetElement) and hears of it in OnElementChanged; a VisualElementRenderer
// is laid out at its element's bounds (in pixels) whenever the element's size changes; a
// ViewRenderer also holds the native control it shows (SetNativeControl) and is measured through it.
using System;
using Android.Content;
using Android.Widget;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement NewElement { get; }
        public TElement OldElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement)
        {
        }
    }

    public abstract class VisualElementRenderer<TElement> : FrameLayout, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        public AView View => this;

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TElement)element;
            Element.SizeChanged += (s, e) =>
            {
                float density = Context.Resources.DisplayMetrics.Density;
                int x = (int)(Element.X * density), y = (int)(Element.Y * density);
                Layout(x, y, x + (int)(Element.Width * density), y + (int)(Element.Height * density));
            };
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }

        /// <summary>The renderer takes the size its control measures at.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            Control.Measure(widthMeasureSpec, heightMeasureSpec);
            SetMeasuredDimension(Control.MeasuredWidth, Control.MeasuredHeight);
        }
    }

    /// <summary>The renderer of a Forms ScrollView (on Android a NestedScrollView).</summary>
    public class ScrollViewRenderer : FrameLayout, IVisualElementRenderer
    {
        public ScrollViewRenderer(Context context) : base(context)
        {
        }

        public VisualElement Element { get; private set; }

        public AView View => this;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new VisualElementChangedEventArgs(old, element));
        }

        protected virtual void OnElementChanged(VisualElementChangedEventArgs e)
        {
        }
    }
}
