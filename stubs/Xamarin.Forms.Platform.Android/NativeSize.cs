// Stand-in for the measuring the Android renderers do for Forms (GetNativeSize): with no screen,
// text is sized from its length at the font size (Roboto averages about half an em a character
// and 1.17 em a line) and wrapped to the width given; the controls get Android's sizes around it;
// a view with a renderer is measured through its native view.
using System;
using System.Linq;
using Android.Views;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    static class NativeSize
    {
        const double CharWidth = 0.5, LineHeight = 1.17;

        public static SizeRequest Measure(VisualElement view, double widthConstraint, double heightConstraint)
        {
            switch (view)
            {
                case Label label:
                    return Text(label.Text, label.FontSize, widthConstraint, label.LineBreakMode != LineBreakMode.NoWrap, 0, 0);
                case Button button:
                    var b = Text(button.Text, button.FontSize, widthConstraint - 32, false, 32, 28);
                    return new SizeRequest(new Size(Math.Max(b.Request.Width, 88), Math.Max(b.Request.Height, 48)));
                case Entry entry:
                    return Field(entry.Text ?? entry.Placeholder, entry.FontSize, widthConstraint);
                case TimePicker time:
                    return Field(DateTime.Today.Add(time.Time).ToString(time.Format), time.FontSize, widthConstraint);
                case Switch _:
                    return new SizeRequest(new Size(58, 48));
                case CheckBox _:
                case ActivityIndicator _:
                    return new SizeRequest(new Size(48, 48));
                case ProgressBar _:
                    return new SizeRequest(new Size(Finite(widthConstraint, 100), 16));
                default:
                    return Platform.GetRenderer(view) is IVisualElementRenderer renderer ? Native(renderer, widthConstraint, heightConstraint) : new SizeRequest(Size.Zero);
            }
        }

        /// <summary>The renderer's native view measured in pixels within the constraints, given back in dp.</summary>
        static SizeRequest Native(IVisualElementRenderer renderer, double widthConstraint, double heightConstraint)
        {
            var view = renderer.View;
            float density = view.Context.Resources.DisplayMetrics.Density;
            int Spec(double dp) => double.IsInfinity(dp) || double.IsNaN(dp)
                ? AView.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified)
                : AView.MeasureSpec.MakeMeasureSpec((int)(dp * density), MeasureSpecMode.AtMost);
            view.Measure(Spec(widthConstraint), Spec(heightConstraint));
            return new SizeRequest(new Size(view.MeasuredWidth / density, view.MeasuredHeight / density));
        }

        static double Finite(double value, double otherwise) => double.IsInfinity(value) || double.IsNaN(value) ? otherwise : value;

        static SizeRequest Field(string text, double fontSize, double widthConstraint)
        {
            var t = Text(text, fontSize, double.PositiveInfinity, false, 8, 0);
            return new SizeRequest(new Size(Math.Max(t.Request.Width, 48), Math.Max(t.Request.Height + 26, 48)));
        }

        /// <summary>The text's size at the font size, wrapped to the width when wrap is set, plus padding.</summary>
        static SizeRequest Text(string text, double fontSize, double width, bool wrap, double padX, double padY)
        {
            if (fontSize <= 0)
                fontSize = 14;
            var lines = (text ?? "").Replace("\r\n", "\n").Split('\n').Select(l => l.Length * fontSize * CharWidth).ToList();
            double widest = lines.Max();
            int count = lines.Count;
            if (wrap && !double.IsInfinity(width) && width > 0)
            {
                count = lines.Sum(w => Math.Max(1, (int)Math.Ceiling(w / width)));
                widest = Math.Min(widest, width);
            }
            if (string.IsNullOrEmpty(text))
                widest = 0;
            var size = new Size(Math.Ceiling(widest) + padX, Math.Ceiling(count * fontSize * LineHeight) + padY);
            return new SizeRequest(size, new Size(Math.Min(size.Width, fontSize * CharWidth + padX), size.Height));
        }
    }
}
