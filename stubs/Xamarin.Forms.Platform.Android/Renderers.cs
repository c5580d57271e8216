// Stand-in for Xamarin.Forms.Platform.Android's renderer bases: a renderer is an Android view that
// is given a Forms element (SetElement) and hears of it in OnElementChanged; a ViewRenderer also
// holds the native control it shows (SetNativeControl) and is measured through it.
using System;
using Android.Content;
using Android.Widget;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }
        AView View { get; }
        event EventHandler<VisualElementChangedEventArgs> ElementChanged;
        SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint);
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
        event EventHandler<VisualElementChangedEventArgs> elementChanged;

        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public AView View => this;

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        event EventHandler<VisualElementChangedEventArgs> IVisualElementRenderer.ElementChanged
        {
            add => elementChanged += value;
            remove => elementChanged -= value;
        }

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
            elementChanged?.Invoke(this, new VisualElementChangedEventArgs(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) => ElementChanged?.Invoke(this, e);

        public virtual SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            Measure(widthConstraint, heightConstraint);
            return new SizeRequest(new Size(MeasuredWidth, MeasuredHeight));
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
            if (Control != null)
                RemoveView(Control);
            Control = control;
            if (control != null)
                AddView(control);
        }

        public override SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            if (Control == null)
                return base.GetDesiredSize(widthConstraint, heightConstraint);
            Control.Measure(widthConstraint, heightConstraint);
            return new SizeRequest(new Size(Control.MeasuredWidth, Control.MeasuredHeight));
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

        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new VisualElementChangedEventArgs(old, element));
        }

        protected virtual void OnElementChanged(VisualElementChangedEventArgs e) => ElementChanged?.Invoke(this, e);

        public virtual SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            Measure(widthConstraint, heightConstraint);
            return new SizeRequest(new Size(MeasuredWidth, MeasuredHeight));
        }
    }
}
