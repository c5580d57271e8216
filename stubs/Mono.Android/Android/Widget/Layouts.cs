// Stand-in for Mono.Android's Android.Widget layouts: FrameLayout stacks its children over its
// whole area; LinearLayout only gives its LayoutParams (nothing is drawn).
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }
}
