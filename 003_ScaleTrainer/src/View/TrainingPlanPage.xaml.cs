using System;
using ScaleTrainer.Database;
using ScaleTrainer.Messages;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScaleTrainer.View
{
    /// <summary>
    /// The practice plans: tap one to edit it in the date picker, delete it from its context menu.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingPlanPage
    {
        public TrainingPlanPage()
        {
            InitializeComponent();
        }

        private void HandleItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is TrainingPlanRecord record && BindingContext is TrainingPlanViewModel vm)
            {
                ((ListView)sender).SelectedItem = null;
                MessagingCenter.Send(vm, UIEvents.ShowSessionPage, record);
            }
        }

        private void OnDelete(object sender, EventArgs e)
        {
            (BindingContext as TrainingPlanViewModel)?.ConfirmDelete(sender as MenuItem);
        }
    }
}
