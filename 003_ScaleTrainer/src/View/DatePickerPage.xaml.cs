/*
 * A Xamarin Forms page that keeps an optional training plan record from its constructor and passes
 * it to a DatePickerViewModel binding context each time it appears, switching that view model into
 * edit mode; without a record the view model is left as it is.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GalaSoft.MvvmLight.Ioc;

using ScaleTrainer.ViewModel;
using ScaleTrainer.Database;

using ralnoVel.Core.Views;
using ralnoVel.Core;

namespace ScaleTrainer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatePickerPage : BasePage
    {
        private TrainingPlanRecord _planRecord = null;
        public DatePickerPage(TrainingPlanRecord planRecord = null)
        {
            InitializeComponent();
            _planRecord = planRecord;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so coming back to the page sets PlanRecord again to
            // the record given at construction.
            if (BindingContext is DatePickerViewModel vm)
                if(_planRecord != null)
                {
                    vm.PlanRecord = _planRecord;
                    vm.IsEdit = true;
                }
        }
    }
}
