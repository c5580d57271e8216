/*
 * Shows the test page and, when built with a syllabus scale, passes that scale to a
 * TestMeViewModel binding context, both right after construction and whenever the binding context
 * is replaced later.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ScaleTrainer.ViewModel;
using ScaleTrainer.Control;
using ScaleTrainer.Database;

namespace ScaleTrainer.View
{
#region Landscape
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestMePage : ralnoVel.Core.Views.BasePage
    {
        #region Constructors
        SyllabusScale _ss;
        public TestMePage(SyllabusScale ss) : this()
        {
            _ss = ss;
            // The parameterless constructor has already run, so any binding context set there met
            // a null _ss; the scale is applied here instead.
            TestMeViewModel tmvm = BindingContext as TestMeViewModel;
            if (tmvm != null && _ss != null)
            {
                tmvm?.SetSingleScale(_ss);
            }
        }


        public TestMePage() :base()
        {
            InitializeComponent();
            Title = ScaleTrainer.Resources.Strings.TestMeTitle;
            Icon = "icon";
            ToolbarItems.Clear();
        }
        #endregion

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Re-applies the stored scale to a newly assigned view model; this does nothing until
            // the scale constructor has set _ss.
            TestMeViewModel tmvm = BindingContext as TestMeViewModel;
            if (tmvm != null && _ss != null)
            {
                tmvm?.SetSingleScale(_ss);
            }
        }
    }
#endregion

}
