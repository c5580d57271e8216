/*
 * Lists scale items and, when one is picked, clears the list's highlight and publishes the item's
 * scale type under "ShowScaleKeyPage" via MessagingCenter, with the page's view model as sender.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ScaleTrainer.Resources;
using ScaleTrainer.ViewModel;
using ralnoVel.Core.Enums.Music;

namespace ScaleTrainer.View
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ScaleTypePage : ralnoVel.Core.Views.BasePage
    {
        public ScaleTypePage()
        {
            InitializeComponent();
            Title = Strings.ScaleTypeTitle;
        }

        
        void HandleItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (null != e.SelectedItem)
            {
                var listView = sender as ListView;
                // Clearing the selection raises this handler again with a null item, which the
                // check above skips, and lets the same row be picked again.
                if (null != listView) { listView.SelectedItem = null; }
                var scale = (ScaleItem)e.SelectedItem;

                MessagingCenter.Send<ScaleTypeViewModel, ScaleType>(BindingContext as ScaleTypeViewModel, "ShowScaleKeyPage", scale.Type); 
            }
        }
    }
}
