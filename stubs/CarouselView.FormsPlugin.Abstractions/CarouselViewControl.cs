// Stand-in for CarouselView.FormsPlugin's CarouselViewControl: there is no swiping carousel here;
// it shows the page built from the DataTemplate at Position of ItemsSource and shows the next page
// when Position changes (two-way bound, as a swipe would set it).
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CarouselViewControl)bindable).ShowPosition());

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(
            nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CarouselViewControl)bindable).ShowPosition());

        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(
            nameof(Orientation), typeof(CarouselViewOrientation), typeof(CarouselViewControl), CarouselViewOrientation.Horizontal);

        public static readonly BindableProperty InterPageSpacingProperty = BindableProperty.Create(
            nameof(InterPageSpacing), typeof(int), typeof(CarouselViewControl), 0);

        /// <summary>
        /// The pages, each a DataTemplate.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        /// <summary>
        /// The swipe direction; one page is shown at a time, so it changes nothing here.
        /// </summary>
        public CarouselViewOrientation Orientation
        {
            get { return (CarouselViewOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// The gap between pages while swiping; one page is shown at a time, so it changes nothing here.
        /// </summary>
        public int InterPageSpacing
        {
            get { return (int)GetValue(InterPageSpacingProperty); }
            set { SetValue(InterPageSpacingProperty, value); }
        }

        /// <summary>
        /// A Position outside the pages keeps the page shown.
        /// </summary>
        void ShowPosition()
        {
            var pages = ItemsSource?.Cast<object>().ToList();
            if (pages != null && Position >= 0 && Position < pages.Count)
            {
                Content = (View)((DataTemplate)pages[Position]).CreateContent();
            }
        }
    }

    public enum CarouselViewOrientation
    {
        Horizontal
    }
}
