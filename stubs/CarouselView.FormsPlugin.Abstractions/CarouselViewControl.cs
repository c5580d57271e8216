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
        IEnumerable itemsSource;

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(
            nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CarouselViewControl)bindable).ShowPosition());

        /// <summary>
        /// The pages, each a DataTemplate.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                ShowPosition();
            }
        }

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        /// <summary>
        /// The swipe direction; one page is shown at a time, so it changes nothing here.
        /// </summary>
        public CarouselViewOrientation Orientation { get; set; }

        /// <summary>
        /// The gap between pages while swiping; one page is shown at a time, so it changes nothing here.
        /// </summary>
        public int InterPageSpacing { get; set; }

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
