// Stand-in for Mono.Android's Android.Views.ViewGroup: a view holding child views. Unless a
// subclass lays them out itself, each child is placed over the whole group, as in a FrameLayout.
using System.Collections.Generic;
using Android.Content;

namespace Android.Views
{
    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public void AddView(View child)
        {
            children.Add(child);
            child.ParentGroup = this;
        }

        /// <summary>Finds the view with the id here or among the descendants.</summary>
        internal View Find(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in children)
            {
                var found = child.Id == id ? child : (child as ViewGroup)?.Find(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            foreach (var child in children.ToArray())
                child.Layout(0, 0, right - left, bottom - top);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }
}
