/*
 * Builds the intro carousel in code once a view model is bound. Each entry in its Pages becomes a
 * page with a full-screen image, a centered white text box and a bottom button. The button reads
 * Done and fires DoneCommand on the last page, and reads Next and fires NextCommand on every other
 * page.
 */
using System.Collections.Generic;
using System.Linq;
using ralnoVel.Core.Resources;
using ralnoVel.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralnoVel.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntroPage : ContentPage
    {
        public IntroPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The ItemsSource check means the pages are built only once, so later binding-context
            // changes do not rebuild them. The cast throws if the context is not an
            // IntroViewModel.
            if (BindingContext != null && carousel.ItemsSource == null)
            {
                var vm = (IntroViewModel)BindingContext;
                var dataTemplates = new List<DataTemplate>();
                for (int i = 0; i < vm.Pages.Count; i++)
                {
                    // With three pages, only index 2 gets isLast set to true.
                    var pageView = getView(vm.Pages[i], i == vm.Pages.Count - 1);
                    // pageView is declared inside the loop body, so each lambda captures its own
                    // view. The template returns that same instance every time rather than
                    // creating a new one.
                    dataTemplates.Add(new DataTemplate(() => pageView));
                }
                carousel.ItemsSource = dataTemplates;
            }
        }

        private ContentView getView(IntroViewModel.IntroPageEntry entry, bool isLast)
        {
            var vm = (IntroViewModel)BindingContext;
            var rootView = new ContentView();

            var absLayout = new AbsoluteLayout
            {
                BackgroundColor = Color.Black,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };

            var imageView = new Image()
            {
                Source = entry.ImageName
            };

            // Bounds of (0, 0, 1, 1) with the All flag stretch the image over the whole layout.
            AbsoluteLayout.SetLayoutBounds(imageView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(imageView, AbsoluteLayoutFlags.All);

            var button = new Button()
            {
                Text = isLast ? CoreStrings.BtnDone : CoreStrings.BtnNext,
                Command = isLast ? vm.DoneCommand : vm.NextCommand,
                Style = (Style)Application.Current.Resources["introButton"]
            };

            // A proportional position of (.5, 1) with -1 sizes autosizes the button and pins it to
            // the bottom center.
            AbsoluteLayout.SetLayoutBounds(button, new Rectangle(.5, 1, -1, -1));
            AbsoluteLayout.SetLayoutFlags(button, AbsoluteLayoutFlags.PositionProportional);

            var frame = new Frame();
            frame.Content = new Label()
            {
                Margin = new Thickness(5),
                Text = entry.Text,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black
            };

            frame.BackgroundColor = Color.White;

            AbsoluteLayout.SetLayoutBounds(frame, new Rectangle(.5, .5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(frame, AbsoluteLayoutFlags.PositionProportional);

            // Children are drawn in the order added, so the image stays behind the frame and the
            // button.
            absLayout.Children.Add(imageView);
            absLayout.Children.Add(frame);
            absLayout.Children.Add(button);

            rootView.Content = absLayout;
            return rootView;
        }
    }
}
